// Stand-in for the NGUI UI library: only the widgets and members the game calls.
using UnityEngine;

public class UILabel : MonoBehaviour
{
    public string text = string.Empty;
}

public class UISprite : MonoBehaviour
{
    public float fillAmount;
    public Color color;
}

public class UIScrollView : MonoBehaviour
{
    public void ResetPosition()
    {
    }
}

public class UIEventListener : MonoBehaviour
{
    public delegate void VoidDelegate(GameObject go);
    public VoidDelegate onClick;

    public static UIEventListener Get(GameObject go)
    {
        return go.GetComponent<UIEventListener>() ?? go.AddComponent<UIEventListener>();
    }

    void OnClick()
    {
        if (onClick != null) onClick(gameObject);
    }
}
