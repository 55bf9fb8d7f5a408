/*
 * Loads the GameManager prefab and starts the Facade singleton only if no object by that name
 * exists yet.
 */
using UnityEngine;
using SimpleFramework;

namespace SimpleFramework
{
    public class GlobalGenerator : MonoBehaviour
    {
        void Awake()
        {
            string objName = "GameManager";
            GameObject obj = GameObject.Find(objName);
            if (obj == null)
            {
                obj = Instantiate(Resources.Load("Prefab/" + objName), Vector3.zero, Quaternion.identity) as GameObject;
                // Instantiate adds "(Clone)" to the name; resetting it lets later Find calls
                // match.
                obj.name = objName;
                Singleton<Facade>.Instance.StartUp();
            }
        }
    }
}
