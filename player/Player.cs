// The start: it does the host's part, building GameScene, running the frame loop and reading typed commands.
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Reflection;
using System.Threading;
using SimpleFramework;
using UnityEngine;

public static class Player
{
    /// <summary>The start screen's panels, hidden at first but BarObj, with the fields that sit under each.</summary>
    static readonly string[] Panels =
    {
        "BarObj:UpdateBar",
        "GameStartButtons:Button3rdPlatformStart,ButtonGuestStart",
        "Select3rdPlatformPanel:ButtonClose3rdPlatformPanel,ButtonWechart,ButtonQQ",
        "MessageBox:MessageTitle,MessageContent,MessageButton,MessageButtonLabel",
        "QueryBox:QueryContent,QueryConfirmButton,QueryCancelButton",
        "AccountQueryBox:AccountQueryTitle,AccountQueryContent,AccountQueryConfirmButton,AccountQueryConfirmLabel,AccountQueryCancelButton,AccountQueryCancelLabel",
        "ConfirmBox:ConfirmBoxTitle,ConfirmBoxContent,ConfirmBoxButton",
        "PrivacyPanel:PrivacyScrollView,PrivacyAgreeButton,PrivacyDisagreeButton,PrivacyCloseButton",
        "AgreementPanel:AgreementScrollView,AgreementAgreeButton,AgreementDisagreeButton,AgreementCloseButton",
        "StartGamePanel:AgreementLabel,PrivacyLabel,AgreementTickFrame,AgreementTickIcon,StartGameButton",
        "CertificatePanel:CertificateScrollView,CertificateNameLabel,CertificateIDLabel,CertificateSubmitButton,CertificateSkipButton",
    };

    public static void Main()
    {
        Start();
        BlockingCollection<string> input = new BlockingCollection<string>();
        new Thread(() =>
        {
            string line;
            while ((line = Console.ReadLine()) != null) input.Add(line);
            input.CompleteAdding();
        }) { IsBackground = true }.Start();
        while (!input.IsCompleted)
        {
            Engine.Frame();
            string command;
            if (input.TryTake(out command) && !Command(command)) break;
            Thread.Sleep(16);
        }
    }

    public static void Start()
    {
        Engine.RegisterScene("GameScene", BuildGameScene);
        Engine.LoadScene("GameScene");
        Engine.Frame();
    }

    static void BuildGameScene()
    {
        new GameObject("GlobalGenerator").AddComponent<GlobalGenerator>();
        GameObject ui = new GameObject("GameStartUI");
        GameObject camera = new GameObject("Camera");
        camera.transform.parent = ui.transform;
        camera.AddComponent<Camera>();
        GameStartUI start = ui.AddComponent<GameStartUI>();
        foreach (FieldInfo field in typeof(GameStartUI).GetFields(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly))
        {
            string panel = Panels.FirstOrDefault(p => p.Split(':')[1].Split(',').Contains(field.Name));
            GameObject go = new GameObject(field.Name);
            go.transform.parent = panel == null ? ui.transform : GameObject.Find(panel.Split(':')[0]).transform;
            field.SetValue(start, field.FieldType == typeof(GameObject) ? go : (object)go.AddComponent(field.FieldType));
        }
        foreach (string panel in Panels.Skip(1))
        {
            GameObject.Find(panel.Split(':')[0]).SetActive(false);
        }
    }

    /// <summary>Runs one typed command; false on quit.</summary>
    public static bool Command(string line)
    {
        string[] words = line.Trim().Split(' ', 3);
        GameObject target = words.Length > 1 ? GameObject.Find(words[1]) : null;
        switch (words[0])
        {
            case "click":
                if (target != null) target.SendMessage("OnClick", null);
                break;
            case "type":
                if (target != null) target.GetComponent<UILabel>().text = words.Length > 2 ? words[2] : string.Empty;
                break;
            case "key":
                Engine.PressKey(Enum.Parse<KeyCode>(words[1]));
                break;
            case "pause":
            case "resume":
                Engine.SendApplicationPause(words[0] == "pause");
                break;
            case "look":
                Look();
                break;
            case "wait":
                float until = Time.time + float.Parse(words[1]);
                while (Time.time < until)
                {
                    Engine.Frame();
                    Thread.Sleep(16);
                }
                break;
            case "quit":
                return false;
        }
        return true;
    }

    static void Look()
    {
        if (GameStartUI.Instance == null)
        {
            Console.WriteLine("(no start screen)");
            return;
        }
        foreach (FieldInfo field in typeof(GameStartUI).GetFields(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly))
        {
            object value = field.GetValue(GameStartUI.Instance);
            GameObject go = value as GameObject ?? ((Component)value).gameObject;
            UILabel label = go.GetComponent<UILabel>();
            UISprite bar = go.GetComponent<UISprite>();
            if (go.activeInHierarchy)
            {
                Console.WriteLine(go.name + (label != null ? " \"" + label.text + "\"" : "") + (bar != null ? " fill " + bar.fillAmount.ToString("0.00") : ""));
            }
        }
    }
}
