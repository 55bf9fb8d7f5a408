/*
 * Runs the startup screen. A coroutine fetches a server-list XML and checks the client version
 * against it. It copies server and resource URLs into GameManager and then calls GameManager.Init.
 * Afterwards it shows resource-update permission and progress, makes entry wait on privacy and
 * agreement acceptance, and hands off through GameManager.LuaGameStart. Outside code reports
 * login, binding and certification results through public methods, and each records a BoxType in
 * mBoxType so OnButtonClick knows what the shared dialog buttons should do. Many failure paths end
 * in ReStartGame, which destroys the GameManager object and reloads GameScene.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using SimpleFramework;
using SimpleFramework.Manager;
using cn.sharesdk.unity3d;
using UnityEngine;
using UnityEngine.SceneManagement;

public class GameStartUI : MonoBehaviour
{
	/// <summary>
	/// Assigned in Awake and set back to null in OnDestroy, so it is null whenever no instance is
	/// alive.
	/// </summary>
	public static GameStartUI Instance;
	public GameObject GameStartButtons;
	public GameObject Button3rdPlatformStart;
	public GameObject ButtonGuestStart;
	public GameObject Select3rdPlatformPanel;
	public GameObject ButtonClose3rdPlatformPanel;
	public GameObject ButtonWechart;
	public GameObject ButtonQQ;
	public UILabel Info;
	public UILabel FileNameInfo;
	public GameObject BarObj;
	public UISprite UpdateBar;
	public GameObject MessageBox;
	public UILabel MessageTitle;
	public UILabel MessageContent;
	public UILabel MessageButtonLabel;
	public GameObject MessageButton;
	public GameObject QueryBox;
	public UILabel QueryContent;
	public GameObject QueryConfirmButton;
	public GameObject QueryCancelButton;
	public GameObject AccountQueryBox;
	public UILabel AccountQueryTitle;
	public UILabel AccountQueryContent;
	public GameObject AccountQueryConfirmButton;
	public UILabel AccountQueryConfirmLabel;
	public GameObject AccountQueryCancelButton;
	public UILabel AccountQueryCancelLabel;
	public GameObject ConfirmBox;
	public UILabel ConfirmBoxTitle;
	public UILabel ConfirmBoxContent;
	public GameObject ConfirmBoxButton;
	public SkeletonAnimation NPC;
	public GameObject PrivacyPanel;
	public UIScrollView PrivacyScrollView;
	public GameObject PrivacyAgreeButton;
	public GameObject PrivacyDisagreeButton;
	public GameObject PrivacyCloseButton;
	public GameObject AgreementPanel;
	public UIScrollView AgreementScrollView;
	public GameObject AgreementAgreeButton;
	public GameObject AgreementDisagreeButton;
	public GameObject AgreementCloseButton;
	public GameObject StartGamePanel;
	public GameObject AgreementLabel;
	public GameObject PrivacyLabel;
	public GameObject AgreementTickFrame;
	public GameObject AgreementTickIcon;
	public GameObject StartGameButton;
	public GameObject CertificatePanel;
	public UIScrollView CertificateScrollView;
	public UILabel CertificateNameLabel;
	public UILabel CertificateIDLabel;
	public GameObject CertificateSubmitButton;
	public GameObject CertificateSkipButton;
	private int mTotalCount;
	private int mCurrentCount;
	/// <summary>
	/// Expected download size, shown in the update query with two decimals followed by MB and used
	/// as the divisor for the progress bar fill.
	/// </summary>
	private double mTotalSize;
	private double mCurrentSize;
	/// <summary>
	/// Becomes true only when there are no files to update or the player confirms the query box;
	/// read through IsUpdatePermitted.
	/// </summary>
	private bool mUpdatePermitted;

	private string mInfoString = string.Empty;
	private string mFileInfoString = string.Empty;
	/// <summary>
	/// Update compares Time.time against this to advance the dot animation once per mDotInterval
	/// seconds.
	/// </summary>
	private float mLastDotTime;
	private string mDotString = string.Empty;
	private float mDotInterval = 0.7f;

	/// <summary>
	/// Non-null only after ShowAppUpgradeDialog; this decides whether MessageButton opens a link or
	/// restarts the game.
	/// </summary>
	private string mUpgradeAppUrl;

	/// <summary>
	/// Accumulated frame time since a WeChat or QQ login began; once it reaches
	/// mWait3rdPlatformTimeOut (7 seconds), Update gives up the wait.
	/// </summary>
	private float mWait3rdPlatformTime;
	private float mWait3rdPlatformTimeOut = 7f;
	private bool mIsWaiting3rdPlatform;

	/// <summary>
	/// Records which result dialog is showing, so the shared confirm and account-query buttons pick
	/// the matching action; it is reset to Default after each press.
	/// </summary>
	private BoxType mBoxType;
	/// <summary>
	/// Logined sends certification results to GameManager. NotLogined marks certification opened
	/// from a failed third-party login, where a confirmed success, a skip, or cancelling the
	/// account query restarts the game.
	/// </summary>
	private CertificationType mCertificationType = CertificationType.Logined;

	/// <summary>
	/// A server entry with status 5 stops server-list processing unless the XML's hidden_keys list
	/// contains this exact string.
	/// </summary>
	private static string serverHiddenKey = "20151217";

	enum BoxType
	{
		Default,
		CertificationSucceed,
		CertificationFail,
		LoginFail,
		Login3rdFail,
		Bind3rdSucceed,
		Bind3rdError,
	}

	enum CertificationType
	{
		Logined,
		NotLogined,
	}

	void Awake()
	{
		Instance = this;
	}

	void OnDestroy()
	{
		Instance = null;
	}

	void Start()
	{
		// Orthographic size grows with aspect ratio: at 16:9 (aspect about 1.778) it is about
		// 1.778 × 1.778 ≈ 3.16, and at 4:3 it is about 1.333 × 1.778 ≈ 2.37. Mathf.Max keeps it at
		// least 1.
		Camera camera = transform.FindChild("Camera").GetComponent<Camera>();
		camera.orthographicSize = Mathf.Max(1.0f, camera.aspect * 16.0f / 9.0f);

		BarObj.SetActive(true);
		MessageBox.SetActive(false);

		//给出个提示，正在获取服务器信息
		SetInfo("正在获取服务器信息");

		// Progress counters start at zero, so the bar stays empty until RequireUpdateResource
		// supplies totals.
		mTotalCount = 0;
		mCurrentCount = 0;
		mTotalSize = 0.0;
		mCurrentSize = 0.0;
		mUpdatePermitted = false;

		mLastDotTime = Time.time;

		// Every clickable object routes to the single OnButtonClick handler, which branches by
		// comparing the sender with these fields.
		UIEventListener.Get(Button3rdPlatformStart).onClick += OnButtonClick;
		UIEventListener.Get(ButtonGuestStart).onClick += OnButtonClick;
		UIEventListener.Get(ButtonClose3rdPlatformPanel).onClick += OnButtonClick;
		UIEventListener.Get(MessageButton).onClick += OnButtonClick;
		UIEventListener.Get(QueryConfirmButton).onClick += OnButtonClick;
		UIEventListener.Get(QueryCancelButton).onClick += OnButtonClick;
		UIEventListener.Get(AccountQueryConfirmButton).onClick += OnButtonClick;
		UIEventListener.Get(AccountQueryCancelButton).onClick += OnButtonClick;
		UIEventListener.Get(ConfirmBoxButton).onClick += OnButtonClick;
		UIEventListener.Get(PrivacyAgreeButton).onClick += OnButtonClick;
		UIEventListener.Get(PrivacyDisagreeButton).onClick += OnButtonClick;
		UIEventListener.Get(PrivacyCloseButton).onClick += OnButtonClick;
		UIEventListener.Get(AgreementAgreeButton).onClick += OnButtonClick;
		UIEventListener.Get(AgreementDisagreeButton).onClick += OnButtonClick;
		UIEventListener.Get(AgreementCloseButton).onClick += OnButtonClick;
		UIEventListener.Get(AgreementTickFrame).onClick += OnButtonClick;
		UIEventListener.Get(AgreementLabel).onClick += OnButtonClick;
		UIEventListener.Get(PrivacyLabel).onClick += OnButtonClick;
		UIEventListener.Get(StartGameButton).onClick += OnButtonClick;
		UIEventListener.Get(CertificateSkipButton).onClick += OnButtonClick;
		UIEventListener.Get(CertificateSubmitButton).onClick += OnButtonClick;

		// The coroutine starts after MessageButton has its listener, so a fetch failure dialog can
		// already be dismissed.
		StartCoroutine(GetServerList());

		mIsWaiting3rdPlatform = false;

		UIEventListener.Get(ButtonWechart).onClick += OnButtonClick;
		UIEventListener.Get(ButtonQQ).onClick += OnButtonClick;

		mBoxType = BoxType.Default;
		mCertificationType = CertificationType.Logined;
	}

	void Update()
	{
		// The dots animate only while the login buttons are hidden. Each tick adds one dot and
		// wraps after three, for example "" to "." to ".." to "..." and back to ".".
		if (!GameStartButtons.activeSelf && Time.time - mLastDotTime >= mDotInterval)
		{
			mLastDotTime = Time.time;
			if (mDotString == "...")
			{
				mDotString = ".";
			}
			else
			{
				mDotString += ".";
			}
			RefreshInfo();
		}

		// If Wait3rdPlatformEnd is not called within 7 seconds of accumulated frame time, the
		// login buttons come back and a timeout message replaces the info text.
		if (mIsWaiting3rdPlatform)
		{
			mWait3rdPlatformTime += Time.deltaTime;
			if (mWait3rdPlatformTime >= mWait3rdPlatformTimeOut)
			{
				mWait3rdPlatformTime = 0f;
				mIsWaiting3rdPlatform = false;
				ShowLoginEntry();
				SetInfo("操作超时");
			}
		}
	}

	public void SetInfo(string info)
	{
		// Also clears the file-name line.
		SetInfo(info, string.Empty);
	}

	public void SetInfo(string info, string fileName)
	{
		mInfoString = info;
		mFileInfoString = fileName;
		RefreshInfo();
	}

	private void RefreshInfo()
	{
		// The animated dots are appended here, so every SetInfo call picks up the current dot
		// suffix.
		Info.text = mInfoString + mDotString;
		FileNameInfo.text = mFileInfoString;
	}

	/// <summary>
	/// Resets all counters first. A positive count asks the player with the size formatted to two
	/// decimals, so 3.5 shows as 3.50. A count of zero grants permission at once without showing
	/// the query.
	/// </summary>
	public void RequireUpdateResource(int totalCount, double totalSize)
	{
		mUpdatePermitted = false;
		mTotalCount = totalCount; 
		mCurrentCount = 0;
		mTotalSize = totalSize;
		mCurrentSize = 0.0;

		if (mTotalCount > 0)
		{
			QueryBox.SetActive(true);
			QueryContent.text = "检测到【" + mTotalSize.ToString("0.00") + "MB】文件需要更新，是否继续？";
		}
		else
		{
			mUpdatePermitted = true;
			QueryBox.SetActive(false);
			StartUpdateResource();
		}
	}

	/// <summary>
	/// Only reveals and empties the bar and clears the running totals; no download starts here.
	/// </summary>
	public void StartUpdateResource()
	{
		BarObj.SetActive(true);
		UpdateBar.fillAmount = 0;
		mCurrentSize = 0.0;
		mCurrentCount = 0;
	}

	public void OnUpdateResource(int currentCount, double currentSize)
	{
	}

	/// <summary>
	/// progressSize is added to a running total rather than replacing it. With a total of 10 and
	/// two increments of 2.5, the fill becomes 5 / 10 = 0.5. A non-positive total keeps the fill at
	/// 0 and avoids dividing by zero.
	/// </summary>
	public void OnProgressUpdateResource(double progressSize)
	{
		if (mTotalSize > 0.0)
		{
			mCurrentSize += progressSize;
			UpdateBar.fillAmount = (float)(mCurrentSize / mTotalSize);
		}
		else
		{
			UpdateBar.fillAmount = 0f;
		}
	}

	/// <summary>
	/// If GameManager reports the privacy and agreement texts as viewed, this goes straight to the
	/// start panel. Otherwise it hides the progress display and opens the privacy text with agree
	/// and disagree buttons.
	/// </summary>
	public void GameStartReady()
	{
		if(GameManager.Instance.PrivacyAndAgreementViewed)
		{
			ShowStartGamePanel();
		}
		else
		{
			BarObj.SetActive(false);
			Info.gameObject.SetActive(false);
			FileNameInfo.gameObject.SetActive(false);
			ShowPrivacyPanel(false);
		}
	}


	/// <summary>
	/// In view-only mode only the close button shows. In accept mode only agree and disagree show.
	/// The scroll position resets so each opening starts at the top.
	/// </summary>
	void ShowPrivacyPanel(bool forViewOnly)
	{
		PrivacyPanel.SetActive(true);
		PrivacyScrollView.ResetPosition();

		PrivacyAgreeButton.SetActive(!forViewOnly);
		PrivacyDisagreeButton.SetActive(!forViewOnly);
		PrivacyCloseButton.SetActive(forViewOnly);
	}

	void HidePrivacyPanel()
	{
		PrivacyPanel.SetActive(false);
	}

	/// <summary>
	/// Same button rules as ShowPrivacyPanel, applied to the agreement panel.
	/// </summary>
	void ShowAgreementPanel(bool forViewOnly)
	{
		AgreementPanel.SetActive(true);
		AgreementScrollView.ResetPosition();

		AgreementAgreeButton.SetActive(!forViewOnly);
		AgreementDisagreeButton.SetActive(!forViewOnly);
		AgreementCloseButton.SetActive(forViewOnly);
	}

	void HideAgreementPanel()
	{
		AgreementPanel.SetActive(false);
	}

	/// <summary>
	/// The tick icon mirrors GameManager's agreed flag, so a choice made in the panels shows up
	/// here.
	/// </summary>
	void ShowStartGamePanel()
	{
		BarObj.SetActive(false);
		Info.gameObject.SetActive(false);
		FileNameInfo.gameObject.SetActive(false);
		StartGamePanel.SetActive(true);
		AgreementTickIcon.SetActive(GameManager.Instance.PrivacyAndAgreementAgreed);
	}

	/// <summary>
	/// Shows a full bar with the loading message while control passes to GameManager.LuaGameStart.
	/// </summary>
	void StartGame()
	{
		StartGamePanel.SetActive(false);
		BarObj.SetActive(true);
		
		Info.gameObject.SetActive(true);
		FileNameInfo.gameObject.SetActive(true);
		
		SetInfo("加载游戏资源");
		UpdateBar.fillAmount = 1f;
		GameManager.Instance.LuaGameStart();
	}


	/// <summary>
	/// Opens certification in Logined mode with empty name and ID fields, so a success is later
	/// passed to GameManager.PostCertificationSucceed.
	/// </summary>
	public void AskCertification()
	{
		mCertificationType = CertificationType.Logined;
		CertificatePanel.SetActive(true);
		CertificateScrollView.ResetPosition();
		CertificateNameLabel.text = string.Empty;
		CertificateIDLabel.text = string.Empty;
	}

	/// <summary>
	/// The message depends on the mode. The action taken when the dialog is confirmed is chosen in
	/// OnButtonClick from mBoxType and mCertificationType.
	/// </summary>
	public void CertificationSucceed()
	{
		mBoxType = BoxType.CertificationSucceed;
		if(mCertificationType == CertificationType.Logined)
		{
			ShowConfirmBox("提示", "身份验证成功");
		}
		else if(mCertificationType == CertificationType.NotLogined)
		{
			ShowConfirmBox("提示", "身份验证成功，请重新登录游戏");
		}
	}

	/// <summary>
	/// When confirmed, this type only closes the dialog; the certificate panel stays open so the
	/// player can correct the input.
	/// </summary>
	public void CertificationFail(string errorMessage)
	{
		mBoxType = BoxType.CertificationFail;
		ShowConfirmBox("出错啦", errorMessage);
	}

	/// <summary>
	/// Confirm calls GameManager.BindAccountBeforeLogin; cancel restarts the game.
	/// </summary>
	public void LoginFail(string errorMessage)
	{
		mBoxType = BoxType.LoginFail;
		ShowAccountQueryBox("登录失败", errorMessage + "\n是否使用微信绑定账号？", "去绑定", "取消");
	}

	/// <summary>
	/// Confirming this dialog restarts the game.
	/// </summary>
	public void Bind3rdSucceed()
	{
		mBoxType = BoxType.Bind3rdSucceed;
		ShowConfirmBox("操作成功", "绑定账号成功。请重新登入游戏");
	}

	/// <summary>
	/// Retry takes the same BindAccountBeforeLogin path as LoginFail.
	/// </summary>
	public void Bind3rdError(string errorMessage)
	{
		mBoxType = BoxType.Bind3rdError;
		ShowAccountQueryBox("操作出错", errorMessage + "\n是否重试？", "重试", "取消");
	}

	/// <summary>
	/// Confirm opens the certificate panel in NotLogined mode.
	/// </summary>
	public void Login3rdFail(string errorMessage)
	{
		mBoxType = BoxType.Login3rdFail;
		ShowAccountQueryBox("登录失败", errorMessage + "\n是否前往验证身份信息？", "去验证", "取消");
	}

	/// <summary>
	/// A positive platformType is mapped through ShareManager and its user info is requested. Zero
	/// or a negative value enters as a guest with empty strings. No account brings back the login
	/// buttons. This path does not start the third-party timeout.
	/// </summary>
	public void OnLuaDataCheck(bool hasAccount, int platformType)
	{
		if (hasAccount)
		{
			if (platformType > 0)
			{
				SetInfo("第三方平台登录");
				ShareManager.Instance.GetUserInfo(ShareManager.GetPlatformTypeFromSelfDefine(platformType));
			}
			else
			{
				SetInfo("游客登录");
				GameManager.Instance.LuaEnterGame(0, string.Empty, string.Empty, string.Empty);
			}
		}
		else
		{
			ShowLoginEntry();
		}
	}

	void OnButtonClick(GameObject go)
	{
		if (go == Button3rdPlatformStart)
		{
			Select3rdPlatformPanel.SetActive(true);
		}
		else if (go == ButtonGuestStart)
		{
			// Hiding the buttons also turns on the dot animation in Update.
			GameStartButtons.SetActive(false);
			SetInfo("游客账号注册");
			GameManager.Instance.LuaEnterGame(0, string.Empty, string.Empty, string.Empty);
		}
		else if (go == MessageButton)
		{
			// An upgrade dialog opens its stored link. A network or maintenance dialog restarts
			// the game instead.
			if (mUpgradeAppUrl != null)
			{
				Application.OpenURL(mUpgradeAppUrl);
			}
			else
			{
				ReStartGame();
			}
		}
		else if (go == QueryConfirmButton)
		{
			mUpdatePermitted = true;
			QueryBox.SetActive(false);
			StartUpdateResource();
		}
		else if (go == QueryCancelButton)
		{
			ReStartGame();
		}
		else if (go == AccountQueryConfirmButton)
		{
			// The box is hidden before acting, and mBoxType is read here before the reset below
			// clears it.
			AccountQueryBox.SetActive(false);
			switch (mBoxType)
			{
				case BoxType.LoginFail:
				case BoxType.Bind3rdError:
					GameManager.Instance.BindAccountBeforeLogin();
					break;
				case BoxType.Login3rdFail:
					mCertificationType = CertificationType.NotLogined;
					CertificatePanel.SetActive(true);
					CertificateScrollView.ResetPosition();
					CertificateNameLabel.text = string.Empty;
					CertificateIDLabel.text = string.Empty;
					break;
				default:
					break;
			}
			mBoxType = BoxType.Default;
		}
		else if (go == AccountQueryCancelButton)
		{
			ReStartGame();
		}
		else if (go == ConfirmBoxButton)
		{
			// CertificationFail and any other type only close the dialog.
			switch (mBoxType)
			{
				case BoxType.CertificationSucceed:
					CertificatePanel.SetActive(false);
					if (mCertificationType == CertificationType.Logined)
					{
						GameManager.Instance.PostCertificationSucceed();
					}
					else if (mCertificationType == CertificationType.NotLogined)
					{
						ReStartGame();
					}
					// After a success the mode returns to Logined, so the next certification
					// defaults to the logged-in path.
					mCertificationType = CertificationType.Logined;
					break;
				case BoxType.CertificationFail:
					break;
				case BoxType.Bind3rdSucceed:
					ReStartGame();
					break;
				default:
					break;
			}
			mBoxType = BoxType.Default;
			CloseConfirmBox();
		}
		else if (go == ButtonClose3rdPlatformPanel)
		{
			Select3rdPlatformPanel.SetActive(false);
		}
		else if (go == ButtonWechart)
		{
			// Clears any stored WeChat authorization, then requests user info and starts the
			// 7-second timeout. Nothing happens if ShareManager has no instance.
			if (ShareManager.Instance != null)
			{
				mIsWaiting3rdPlatform = true;
				mWait3rdPlatformTime = 0f;
				ShareManager.Instance.CancelAuthorize(cn.sharesdk.unity3d.PlatformType.WeChat);
				ShareManager.Instance.GetUserInfo(cn.sharesdk.unity3d.PlatformType.WeChat);
				Select3rdPlatformPanel.SetActive(false);
				GameStartButtons.SetActive(false);
				SetInfo("微信账号登入");
			}
		}
		else if (go == ButtonQQ)
		{
			// Same sequence as the WeChat branch, for QQ.
			if (ShareManager.Instance != null)
			{
				mIsWaiting3rdPlatform = true;
				mWait3rdPlatformTime = 0f;
				ShareManager.Instance.CancelAuthorize(cn.sharesdk.unity3d.PlatformType.QQ);
				ShareManager.Instance.GetUserInfo(cn.sharesdk.unity3d.PlatformType.QQ);
				Select3rdPlatformPanel.SetActive(false);
				GameStartButtons.SetActive(false);
				SetInfo("进入游戏");
			}
		}
		else if (go == PrivacyAgreeButton)
		{
			HidePrivacyPanel();
			ShowAgreementPanel(false);
		}
		else if (go == PrivacyDisagreeButton)
		{
			// Declining privacy records disagreement and goes to the start panel without showing
			// the agreement.
			HidePrivacyPanel();
			GameManager.Instance.PrivacyAndAgreementAgreed = false;
			ShowStartGamePanel();
		}
		else if (go == PrivacyCloseButton)
		{
			HidePrivacyPanel();
		}
		else if (go == AgreementAgreeButton)
		{
			// Only accepting the agreement after accepting privacy sets the agreed flag to true
			// through these panels.
			HideAgreementPanel();
			GameManager.Instance.PrivacyAndAgreementAgreed = true;
			ShowStartGamePanel();
		}
		else if (go == AgreementDisagreeButton)
		{
			HideAgreementPanel();
			GameManager.Instance.PrivacyAndAgreementAgreed = false;
			ShowStartGamePanel();
		}
		else if (go == AgreementCloseButton)
		{
			HideAgreementPanel();
		}
		else if (go == AgreementLabel)
		{
			ShowAgreementPanel(true);
		}
		else if (go == PrivacyLabel)
		{
			ShowPrivacyPanel(true);
		}
		else if (go == AgreementTickFrame)
		{
			// The tick frame flips the agreed flag and shows the icon to match the new value.
			bool oldValue = GameManager.Instance.PrivacyAndAgreementAgreed;
			GameManager.Instance.PrivacyAndAgreementAgreed = !oldValue;
			AgreementTickIcon.SetActive(!oldValue);
		}
		else if (go == StartGameButton)
		{
			// Without agreement the confirm box opens with mBoxType still Default, so its button
			// only closes it.
			bool agreed = GameManager.Instance.PrivacyAndAgreementAgreed;
			if (agreed)
			{
				StartGame();
			}
			else
			{
				ShowConfirmBox("提示", "需要同意《游戏用户服务协议》和《隐私政策》才能进入游戏");
			}
		}
		else if(go == CertificateSkipButton)
		{
			if (mCertificationType == CertificationType.Logined)
			{
				CertificatePanel.SetActive(false);
				GameManager.Instance.SkipCertification();
			}
			else if(mCertificationType == CertificationType.NotLogined)
			{
				ReStartGame();
			}		
		}
		else if(go == CertificateSubmitButton)
		{
			// Only the ID length is checked. Exactly 18 characters passes; a 17-character ID shows
			// the prompt and nothing is submitted. The name is sent as typed.
			string name = CertificateNameLabel.text;
			string id = CertificateIDLabel.text;
			if(id.Length != 18)
			{
				ShowConfirmBox("提示", "请输入正确的姓名和身份证号");
			}
			else
			{
				if(mCertificationType == CertificationType.Logined)
				{
					GameManager.Instance.DoCertification(name, id);
				}
				else if(mCertificationType == CertificationType.NotLogined)
				{
					GameManager.Instance.DoCertificationBeforeLogin(name, id);
				}
			}
		}
	}

	public void DestroySelf()
	{
		Destroy(this.gameObject);
	}

	IEnumerator GetServerList()
	{
		// Cleared first, so a failure during this fetch leaves MessageButton on the restart path.
		mUpgradeAppUrl = null;
		string Uri = "http://203.0.113.10/MonsterBook/Version/monster_serverlist.xml?v=";
		DateTime TimeNow = System.DateTime.Now;
		// The current local time is appended as the v parameter, so the request URL changes over
		// time.
		WWW w = new WWW(Uri + TimeNow.ToString("yyyymmddhhmmss"));
		// Yields one frame at a time until the download completes.
		while (w == null || !w.isDone)
		{
			yield return 0;
		}
		string xmlStr = w.text;
		
		XmlDocument XmlDoc = new XmlDocument();
		// If parsing fails, the error is logged, a dialog is shown, and the coroutine stops
		// without calling GameManager.Init.
		try {
			XmlDoc.LoadXml(xmlStr);
		} catch (Exception e) {
			Debug.Log(e.ToString());		//出错，通常是获取到的xml内容为[];
			ShowNetErrorDialog("获取服务器信息失败");   // 已弹框处理
			w.Dispose();     //防止断线从此不能再重新登录
			yield break;
		}

			XmlElement XmlRoot = XmlDoc.DocumentElement;
			string serverListStr = string.Empty;
			XmlElement versionNode = (XmlElement)XmlRoot.SelectSingleNode("version");
			string iosCheckVersion = versionNode.GetAttribute("ios_check_ver");
			string iosOnlineVersion = versionNode.GetAttribute("ios_online_ver");
			string androidCheckVersion = versionNode.GetAttribute("android_check_ver");
			string androidOnlineVersion = versionNode.GetAttribute("android_online_ver");
			string platformTestVersion = versionNode.GetAttribute("platform_test_ver");
			bool isValidVersion = false;
			// "1.8.0" is compared against android_check_ver, then android_online_ver, then
			// platform_test_ver. The first match picks which server-list node is read.
			if ("1.8.0" == androidCheckVersion)
			{
				isValidVersion = true;
				serverListStr = "ios_check_server_list";
			}
			else if ("1.8.0" == androidOnlineVersion)
			{
				isValidVersion = true;
				serverListStr = "online_server_list";
			}
			else if ("1.8.0" == platformTestVersion)
			{
				isValidVersion = true;
				serverListStr = "platform_test_server_list";
			}

			if (isValidVersion)
			{
				// hidden_keys is optional; the string attribute of each of its children is
				// collected.
				List<string> hiddenKeys = new List<string>();
				if (XmlRoot.SelectSingleNode("hidden_keys") != null)
				{
					XmlNodeList hiddenKeysNodes = XmlRoot.SelectSingleNode("hidden_keys").ChildNodes;
					foreach (XmlElement node in hiddenKeysNodes)
					{
						string key = node.GetAttribute("string");
						hiddenKeys.Add(key);
					}
				}
				XmlNodeList serverListNodes = XmlRoot.SelectSingleNode(serverListStr).ChildNodes;
				// Each entry overwrites GameManager's WebUrl and ResourceUrl, so the last entry
				// processed is the one kept. RemoteResourceVersion changes only when
				// resource_version parses as an integer.
				foreach (XmlElement node in serverListNodes)
				{
					string infoNumber = node.GetAttribute("number");
					string infoName = node.GetAttribute("server_name");
					int infoStatus = System.Convert.ToInt32(node.GetAttribute("status"));
					string infoMaintainDesc = node.GetAttribute("maintain_desc"); //维护时候字段提示。
					string resourceVersionStr = node.GetAttribute("resource_version");
					string ip_port = node.GetAttribute("game");              //检测热更后，资源更新---IP。
					string infoResourceUrl = node.GetAttribute("resource");
					
					GameManager.Instance.WebUrl = ip_port;
					GameManager.Instance.ResourceUrl = infoResourceUrl;
					
					int resourceVersion = 0;
					if (int.TryParse(resourceVersionStr, out resourceVersion))
					{
						GameManager.Instance.RemoteResourceVersion = resourceVersion;
					}

					// Status 5 without the matching key ends the coroutine silently: no dialog and
					// no Init.
					if (infoStatus == 5)
					{
						if (!hiddenKeys.Contains(serverHiddenKey))
						{
							w.Dispose();
							yield break;
						}
					}
					// Status 4 shows the maintain_desc text and stops, unless a file named
					// chrysanthemum exists in persistentDataPath.
					if (infoStatus == 4)
					{
						if (!File.Exists(Application.persistentDataPath + @"/chrysanthemum"))
						{
							ShowNetErrorDialog(infoMaintainDesc);
							w.Dispose();
							yield break;
						}
					}
				}
				w.Dispose();        //防止断线从此不能再重新登录

				SetInfo("正在检查本地文件");
				// Init runs only after every entry has passed both status checks.
				GameManager.Instance.Init();
			}
			else
			{

				// With no version match, the first package_update child whose channel_name is
				// android supplies the link and texts. If there is none, the default text and
				// button label are used and the url stays empty.
				XmlElement packageUpdateNode = (XmlElement)XmlRoot.SelectSingleNode("package_update");
				string url = string.Empty;
				string text = "版本号错误";
				string btnText = "确认";
				foreach (XmlElement node in packageUpdateNode.ChildNodes)
				{
					string channelName = node.GetAttribute("channel_name");
					if (channelName == "android")
					{
						url = node.GetAttribute("download");
						text = node.GetAttribute("text_prompt");
						btnText = node.GetAttribute("btn_prompt");
						break;
					}
				}
				ShowAppUpgradeDialog(url, text, btnText);
				w.Dispose();     //释放WWW,防止断线从此不能再重新登录
				yield break;
			}

	}

	/// <summary>
	/// Storing the url switches MessageButton from restarting to opening the link.
	/// </summary>
	void ShowAppUpgradeDialog(string url, string text, string btnText)
	{
		MessageBox.SetActive(true);
		MessageContent.text = text;
		MessageButtonLabel.text = btnText;
		mUpgradeAppUrl = url;
	}

	/// <summary>
	/// Setting the url to null keeps MessageButton on the restart path.
	/// </summary>
	void ShowNetErrorDialog(string text)
	{
		MessageBox.SetActive(true);
		MessageContent.text = text;
		MessageButtonLabel.text = "确认";
		mUpgradeAppUrl = null;
	}

	/// <summary>
	/// This does not set mBoxType; callers set it beforehand when the button needs a specific
	/// action.
	/// </summary>
	void ShowConfirmBox(string title, string content)
	{
		ConfirmBox.SetActive(true);
		ConfirmBoxTitle.text = title;
		ConfirmBoxContent.text = content;
	}

	void ShowAccountQueryBox(string title, string content, string confirmStr, string cancelStr)
	{
		AccountQueryBox.SetActive(true);
		AccountQueryTitle.text = title;
		AccountQueryContent.text = content;
		AccountQueryConfirmLabel.text = confirmStr;
		AccountQueryCancelLabel.text = cancelStr;
	}

	void CloseConfirmBox()
	{
		ConfirmBox.SetActive(false);
	}

	public bool IsUpdatePermitted()
	{
		return mUpdatePermitted;
	}

	/// <summary>
	/// Destroys the GameManager object before reloading GameScene.
	/// </summary>
	void ReStartGame()
	{
		Destroy(GameManager.Instance.gameObject);
		SceneManager.LoadScene("GameScene");
	}

	/// <summary>
	/// Stops the timeout in Update so the login buttons are not brought back.
	/// </summary>
	public void Wait3rdPlatformEnd()
	{
		mIsWaiting3rdPlatform = false;
		SetInfo("第三方账号登录");
	}

	void ShowLoginEntry()
	{
		GameStartButtons.SetActive(true);
	}

	/// <summary>
	/// A null object returns at once. Enabling sets every channel to 255, and disabling sets the
	/// RGB channels to 0 and alpha to 255. Any BoxCollider is switched to match, so clicks follow
	/// the enable flag.
	/// </summary>
	void setButtonColor(GameObject go, bool enable)
	{
		if (go == null)
		{
			return;
		}
		UISprite sprite = go.GetComponent<UISprite>();
		if (sprite != null)
		{
			Color color = sprite.color;
			if (enable)
			{
				color.r = 255;
				color.g = 255;
				color.b = 255;
				color.a = 255;
			}
			else
			{
				color.r = 0;
				color.g = 0;
				color.b = 0;
				color.a = 255;
			}
			sprite.color = color;
		}

		BoxCollider collider = go.GetComponent<BoxCollider>();
		if (collider != null)
		{
			collider.enabled = enable;
		}
	}
}
