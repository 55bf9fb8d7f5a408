/*
 * Drives app startup and connects native services to the script layer. Init loads the local save
 * and the privacy flag, then compares the resource version stored on disk with
 * RemoteResourceVersion. On a mismatch it fetches the remote file list, has ThreadManager workers
 * hash-check and download changed files, and polls their progress each frame. Either path ends in
 * ResManager.initialize, after which OnResourceInited stores the version and LuaGameStart starts
 * the scripts. Worker callbacks change counters, lists and the update map, so those are guarded by
 * locks. The remaining public methods pass saving, sharing, notifications, ads, certification and
 * third-party login events between the start screen, native plugins and the script side through
 * CallMethod.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SimpleFramework;
using System.IO;
using cn.sharesdk.unity3d;
using LitJson;


namespace SimpleFramework.Manager
{
    /// <summary>
    /// Derives from LuaBehaviour: CallMethod hands events to the script side by name, such as
    /// OnShareResult or VungleAdViewed, and Update chains to base.Update.
    /// </summary>
    public class GameManager : LuaBehaviour
    {

        /// <summary>
        /// Set in Awake and cleared in OnDestroy; a second instance overwrites it.
        /// </summary>
        public static GameManager Instance = null;


        // update params
        public string WebUrl
        {
            get { return mWebUrl; }
            set { mWebUrl = value; }
        }
        public string ResourceUrl
        {
            get { return mResourceUrl; }
            set { mResourceUrl = value; }
        }
        /// <summary>
        /// CheckResourceVersion compares this with the version stored on disk, and OnResourceInited
        /// writes it to disk. It must be set before Init, because Init starts that check.
        /// </summary>
        public int RemoteResourceVersion
        {
            get { return mRemoteResourceVersion; }
            set { mRemoteResourceVersion = value; }
        }
        /// <summary>
        /// Progress of the background hash check. OnThreadCompleted raises the checked count once
        /// per list line, whatever the outcome. OnUpdateResource waits until the count reaches the
        /// total, which is the number of lines in the downloaded list.
        /// </summary>
        private int MD5CheckedFileCount;
        private int MD5CheckFileTotalCount;
        /// <summary>
        /// Bytes received so far and bytes planned. Progress events add to the current value from a
        /// worker thread under downloadFileCurrentSizeLockObj, and the screen shows floor(current /
        /// total * 100).
        /// </summary>
        private double downloadFileCurrentSize;
        private double downloadFileTotalSize;
        /// <summary>
        /// Local paths whose download is queued but not yet reported done. Access is guarded by
        /// locking the list itself, and an empty list means every queued download has finished.
        /// </summary>
        private List<string> downloadingFiles = new List<string>();
        /// <summary>
        /// Files to fetch, keyed by local path. MD5NotMatch events fill it on a worker thread, then
        /// OnUpdateResource filters it and sums the sizes.
        /// </summary>
        private Dictionary<string, UpdateFileInfo> updateMap = new Dictionary<string, UpdateFileInfo>();
        private static readonly object downloadFileCurrentSizeLockObj = new object();


        /// <summary>
        /// Records whether OnLogReceived is attached, so SetLogReceive never subscribes twice or
        /// removes a handler that is not attached.
        /// </summary>
        private bool isLogReceiveOn = false;
        private string vungleIosID = "YOUR_VUNGLE_IOS_APP_ID";
        private string vungleAndroidID = "YOUR_VUNGLE_ANDROID_APP_ID";
        /// <summary>
        /// Set when the playable event reports an ad is available, and cleared after each finished
        /// ad.
        /// </summary>
        private bool isVungleAdReady = false;


        /// <summary>
        /// Raised by CleanNotification so that the second cleanup step runs on the next Update, not
        /// inside the pause callback.
        /// </summary>
        private bool mNeedCleanNotificationStep2 = false;

        /// <summary>
        /// Highest notification id issued so far. Ids run from 1 to mNotifyCount, so
        /// CleanNotification can cancel all of them by counting.
        /// </summary>
        private int mNotifyCount = 0;

        private string mWebUrl = string.Empty;
        private string mResourceUrl = string.Empty;
        /// <summary>
        /// Both versions start at 1, so with no version file and no remote value assigned they
        /// match and no update is attempted.
        /// </summary>
        private int mDefaultResourceVersion = 1;
        private int mRemoteResourceVersion = 1;
        private string mResourceVersionFileName = "ResourceVersion.txt";

        /// <summary>
        /// Viewed becomes true once the setting file exists on disk. It is loaded only at startup,
        /// so assigning PrivacyAndAgreementAgreed writes the file but leaves this flag unchanged in
        /// memory until the next read.
        /// </summary>
        private bool mPrivacyAndAgreementViewed = false;
        public bool PrivacyAndAgreementViewed { get { return mPrivacyAndAgreementViewed; } }
        private bool mPrivacyAndAgreementAgreed = false;
        /// <summary>
        /// Every assignment is written to disk at once through WritePrivacyAndAgreementSetting.
        /// </summary>
        public bool PrivacyAndAgreementAgreed { get { return mPrivacyAndAgreementAgreed; } set { mPrivacyAndAgreementAgreed = value; WritePrivacyAndAgreementSetting(); } }
        private string mPrivacyAndAgreementFileName = "PrivacyAndAgreementSetting.txt";

        /// <summary>
        /// Decides how login callbacks are routed: plain login, or binding an account before login.
        /// BindAccountBeforeLogin sets it; Bind3rdBeforeLoginSucceed or a new Init clears it.
        /// </summary>
        private bool mIsAccountBindingBeforeLogin = false;

        /// <summary>
        /// Runs before Init. It publishes Instance and creates the share handler prefab only when
        /// no ShareManager exists yet. If the prefab is absent, Resources.Load yields null and the
        /// Instantiate call throws.
        /// </summary>
        private void Awake()
        {
            Instance = this;
            if (ShareManager.Instance == null) 
            {
                //load share sdk handler
                GameObject shareSDKPrefab = Resources.Load("Prefab/ShareSDKHandler") as GameObject;
                GameObject.Instantiate(shareSDKPrefab);
            }
        }

        /// <summary>
        /// 初始化游戏管理器
        /// </summary>
        public void Init()
        {
            DontDestroyOnLoad(gameObject);  //防止销毁自己


            //init game assets extract
            GameStartUI.Instance.SetInfo("正在读取本地存档");
            // Order matters here. Save data and the privacy flag load before the version check,
            // and the check may start the update coroutine, which runs up to its first wait before
            // the lines below execute.
            Singleton<LocalDataManager>.Instance.InitLocalDataManagerAndLoad();
            ReadPrivacyAndAgreementSetting();
            CheckExtractResource();


            // update resource
            Screen.sleepTimeout = SleepTimeout.NeverSleep;
            Application.targetFrameRate = 60;


            mIsAccountBindingBeforeLogin = false;

            // Event handlers are attached before the SDK is initialized, so availability events
            // raised during init reach them.
            InitVungleAdEventCallbacks();
            Vungle.init(vungleAndroidID, vungleIosID);

            AudioClip music = Resources.Load("Audio/BGM_main") as AudioClip;
            MusicManager.Add("BGM_main", music);
        }

        /// <summary>
        /// 初始化GUI
        /// </summary>
        public void InitGui() {
            // Calling this again does nothing if an object named GUI is already in the scene.
            // Otherwise the prefab is instantiated and renamed from Unity's '(Clone)' name, so the
            // next call finds it.
            string resPrefab = "GUI";
            //先根据资源名查找
            GameObject go = GameObject.Find(resPrefab);
            //如果源中存在资源,则不再加载
            if (go != null) {
                return;
            }
            GameObject prefab = Util.LoadPrefab(resPrefab);
            go = Instantiate(prefab);
            go.name = resPrefab;
        }

        /// <summary>
        /// 检查解包资源
        /// </summary>
        public void CheckExtractResource()
        {
            // No extraction happens here; this goes straight to the version check.
            // OnExtractResource also ends by calling that same check.
            CheckResourceVersion();
        }


        /// <summary>
        /// Example: the file holds 3 and RemoteResourceVersion is 4, so the update coroutine runs;
        /// with 4 on both sides ResManager is initialized directly. Both the direct path and a
        /// successful update end in ResManager.initialize with OnResourceInited as the callback.
        /// </summary>
        public void CheckResourceVersion() 
        {
            int localversion = ReadResourceVersion();
            if (localversion != mRemoteResourceVersion) 
            {
                //need update resource
                StartCoroutine(OnUpdateResource());
            }

            else 
            {
                //continue go to next step
                ResManager.initialize(OnResourceInited);
            }
        }


        /// <summary>
        /// Falls back to mDefaultResourceVersion when the data folder or file is missing, or when
        /// the text is not an integer. int.TryParse accepts surrounding whitespace, so a trailing
        /// newline still parses.
        /// </summary>
        private int ReadResourceVersion() 
        {
            if (!Directory.Exists(Util.DataPath)) {
                return mDefaultResourceVersion;
            }
            string resVersionPath = Util.DataPath + mResourceVersionFileName;
            if (!File.Exists(resVersionPath)) 
            {
                return mDefaultResourceVersion;
            }


            string versionString = File.ReadAllText(resVersionPath);
            int versionInt = 0;
            if (int.TryParse(versionString, out versionInt))
            {
                return versionInt;
            }
            else 
            {
                return mDefaultResourceVersion;
            }
        }


        /// <summary>
        /// Creates the data folder when needed and overwrites the file with the remote version as
        /// plain digits, the format ReadResourceVersion parses.
        /// </summary>
        private void WriteResourceVersion() 
        {
            if (!Directory.Exists(Util.DataPath)) 
            {
                Directory.CreateDirectory(Util.DataPath);
            }

            string resVersionPath = Util.DataPath + mResourceVersionFileName;
            File.WriteAllText(resVersionPath, mRemoteResourceVersion.ToString());
        }


        /// <summary>
        /// A missing folder or file means never viewed and not agreed. An existing file means
        /// viewed, and its text decides agreement; anything bool.TryParse rejects counts as not
        /// agreed.
        /// </summary>
        private void ReadPrivacyAndAgreementSetting() 
        {
            if (!Directory.Exists(Util.DataPath))
            {
                mPrivacyAndAgreementViewed = false;
                mPrivacyAndAgreementAgreed = false;
                return;
            }
            string pcaaPath = Util.DataPath + mPrivacyAndAgreementFileName;
            if (!File.Exists(pcaaPath))
            {
                mPrivacyAndAgreementViewed = false;
                mPrivacyAndAgreementAgreed = false;
                return;
            }

            mPrivacyAndAgreementViewed = true;

            string pcaaString = File.ReadAllText(pcaaPath);
            bool pcaaBool = false;
            if (bool.TryParse(pcaaString, out pcaaBool))
            {
                mPrivacyAndAgreementAgreed = pcaaBool;
            }
            else
            {
                mPrivacyAndAgreementAgreed = false;
            }
        }



        private void WritePrivacyAndAgreementSetting() 
        {
            if (!Directory.Exists(Util.DataPath))
            {
                Directory.CreateDirectory(Util.DataPath);
            }

            string pcaaPath = Util.DataPath + mPrivacyAndAgreementFileName;
            // bool.ToString writes True or False, which bool.TryParse reads back regardless of
            // case.
            File.WriteAllText(pcaaPath, mPrivacyAndAgreementAgreed.ToString());
        }





        /// <summary>
        /// 释放资源
        /// </summary>
        IEnumerator OnExtractResource()
        {
            string dataPath = Util.DataPath;  //数据目录
            string resPath = Util.AppContentPath(); //游戏包资源目录


            // Deleting the whole data folder also removes the version and privacy files kept in
            // it, so later reads fall back to their defaults.
            if (Directory.Exists(dataPath)) {
                Directory.Delete(dataPath, true);
            }
            Directory.CreateDirectory(dataPath);

            string infile = resPath + "files.txt";
            string outfile = dataPath + "files.txt";
            if (File.Exists(outfile)) 
            {
                File.Delete(outfile);
            }


            string message = "正在解包文件:>files.txt";
            facade.SendMessageCommand("UpdateMessage", message);


            // Android reads the packaged source through WWW and writes the bytes out; other
            // platforms copy it with File.Copy and overwrite.
            if (Application.platform == RuntimePlatform.Android)
            {
                WWW www = new WWW(infile);
                yield return www;

                if (www.isDone)
                {
                    File.WriteAllBytes(outfile, www.bytes);
                }
                yield return 0;
            }
            else
            {
                File.Copy(infile, outfile, true);
            }
            yield return new WaitForEndOfFrame();



            //释放所有文件到数据目录
            string[] files = File.ReadAllLines(outfile);
            foreach (var file in files)
            {
                string[] fs = file.Split('|');
                infile = resPath + fs[0];
                outfile = dataPath + fs[0];

                message = "正在解包文件:>" + fs[0];
                GameStartUI.Instance.SetInfo("正在解包文件", Path.GetFileNameWithoutExtension(infile));
                facade.SendMessageCommand("UpdateMessage", message);

                string dir = Path.GetDirectoryName(outfile);
                if (!Directory.Exists(dir)) {
                    Directory.CreateDirectory(dir);
                }

                if (Application.platform == RuntimePlatform.Android)
                {
                    WWW www = new WWW(infile);
                    yield return www;

                    if (www.isDone)
                    {
                        File.WriteAllBytes(outfile, www.bytes);
                    }
                    yield return 0;
                }
                else 
                {
                    if (File.Exists(outfile)) {
                        File.Delete(outfile);
                    }
                    File.Copy(infile, outfile, true);
                }
                // Yielding one frame per file lets the start screen keep updating during a long
                // extraction.
                yield return new WaitForEndOfFrame();
            }
            message = "解包完成!!!";
            facade.SendMessageCommand("UpdateMessage", message);

            // A short pause after the completion message, then the version check chooses between
            // updating and initializing resources.
            yield return new WaitForSeconds(0.1f);
            message = string.Empty;


            //释放完成，开始启动更新资源
            CheckResourceVersion();
        }



        /// <summary>
        /// 启动更新下载，这里只是个思路演示，此处可启动线程下载更新
        /// </summary>
        IEnumerator OnUpdateResource()
        {
            // Runs on the main thread as a coroutine. Hash checking and downloads run on
            // ThreadManager workers and report back through OnThreadCompleted, so this method only
            // polls shared counters once per frame.
            downloadingFiles.Clear();

            GameStartUI.Instance.SetInfo("正在下载资源列表");

            string dataPath = Util.DataPath;    //数据目录
            // The list and the files come from the Android folder under ResourceUrl. A time-based
            // query value is appended so the list request is not answered from a cache.
            string url = ResourceUrl + "Android/";
            // do not read from cache
            string random = System.DateTime.Now.ToString("yyyymmddhhmmss");
            string listUrl = url + "files.txt?v=" + random; 
            Debug.LogWarning("LoadUpdate---->>>" + listUrl);




            WWW www = new WWW(listUrl);
            yield return www;

            // When the list request fails, a failure message is sent and the coroutine stops, so
            // neither ResManager.initialize nor OnResourceInited is reached on this path.
            if (www.error != null) 
            {
                OnUpdateFailed(string.Empty);
                yield break;
            }


            if (!Directory.Exists(dataPath)) {
                Directory.CreateDirectory(dataPath);
            }        


            // The total is the raw line count after splitting on newline, so a trailing newline
            // adds an empty line. The worker must still report one event for it, or the wait below
            // never ends.
            string[] files = www.text.Split('\n');
            string message = string.Empty;



            updateMap.Clear();
            MD5CheckedFileCount = 0;
            MD5CheckFileTotalCount = files.Length;
            ThreadEvent updateCheckEvent = new ThreadEvent();
            updateCheckEvent.Key = "CheckMD5";


            // The worker gets the data folder and the whole list text, and must post one MD5 event
            // for each line.
            object[] checkParams = { dataPath, www.text };
            updateCheckEvent.evParams.AddRange(checkParams);
            this.ThreadManager.AddEvent(updateCheckEvent, OnThreadCompleted);


            // Example: 37 of 120 lines checked gives floor(30.83) = 30%.
            while (MD5CheckedFileCount < MD5CheckFileTotalCount)
            {
                GameStartUI.Instance.SetInfo(String.Format("正在校验文件 {0}%", Math.Floor(((double)MD5CheckedFileCount / MD5CheckFileTotalCount) * 100)), string.Empty);
                yield return new WaitForEndOfFrame();
            }



            // Entries whose resolved path leaves the data folder, such as '../x', are dropped.
            // They are collected first because a Dictionary cannot be changed while its keys are
            // being enumerated.
            List<string> outsideFiles = new List<string>();
            foreach (var updateFileKey in updateMap.Keys)
            {
                if (!IsInsideFolder(dataPath, updateFileKey))
                {
                    outsideFiles.Add(updateFileKey);
                }
            }
            foreach (var outsideFile in outsideFiles)
            {
                Debug.LogWarning("Skip update file outside data path: " + outsideFile);
                updateMap.Remove(outsideFile);
            }

            // Sums the sizes of the remaining entries. With nothing to update the sum stays 0, and
            // the screen is still asked to confirm zero files.
            downloadFileTotalSize = 0;
            foreach (var updateFilePair in updateMap)
            {
                UpdateFileInfo info = updateFilePair.Value;
                downloadFileTotalSize += info.size;
            }
            GameStartUI.Instance.RequireUpdateResource(updateMap.Count, downloadFileTotalSize);


            // Nothing is downloaded until the start screen grants permission.
            while(!GameStartUI.Instance.IsUpdatePermitted())
            {
                yield return new WaitForEndOfFrame();
            }



            int downFileCount = 0;
            downloadFileCurrentSize = 0;
            foreach (var updateFilePair in updateMap)
            {
                string localfile = updateFilePair.Key;
                string fileUrl = updateFilePair.Value.url;
                double fileSize = updateFilePair.Value.size;
                string fileMD5 = updateFilePair.Value.md5;

                downFileCount += 1;
                lock (downloadFileCurrentSizeLockObj) 
                {
                    GameStartUI.Instance.SetInfo(String.Format("文件更新中 {0}%", Math.Floor(downloadFileCurrentSize / downloadFileTotalSize * 100)), "下载中请勿退回桌面或切换app");
                }
                message = "downloading>>" + fileUrl;
                facade.SendMessageCommand("UpdateMessage", message);



                // Throttles queuing: each file waits for a free download slot, so only as many
                // downloads run as the thread manager allows. The percentage keeps refreshing
                // while it waits.
                while(!this.ThreadManager.HasIdleDownloadTask())
                {
                    lock (downloadFileCurrentSizeLockObj)
                    {
                        GameStartUI.Instance.SetInfo(String.Format("文件更新中 {0}%", Math.Floor(downloadFileCurrentSize / downloadFileTotalSize * 100)), "下载中请勿退回桌面或切换app");
                    }
                    yield return new WaitForEndOfFrame();
                }

                BeginDownload(fileUrl, localfile, fileMD5);

            }


            // Waits until every completion event has removed its path from downloadingFiles.
            while (!IsAllFileDownloaded()) 
            {
                lock (downloadFileCurrentSizeLockObj)
                {
                    GameStartUI.Instance.SetInfo(String.Format("文件更新中 {0}%", Math.Floor(downloadFileCurrentSize / downloadFileTotalSize * 100)), "下载中请勿退回桌面或切换app");
                }
                yield return new WaitForEndOfFrame();
            }

            
            message = "更新完成!!";
            facade.SendMessageCommand("UpdateMessage", message);


            //启动更新完成资源初始化
            ResManager.initialize(OnResourceInited);
        }


        /// <summary>
        /// Resolves both paths with Path.GetFullPath and compares prefixes after making sure the
        /// root ends in a separator, so a sibling such as 'data2' does not match root 'data'.
        /// Example: root '/app/data/' with 'a/b.txt' gives '/app/data/a/b.txt' (inside), while
        /// '../x.txt' gives '/app/x.txt' (outside). An empty base means the current directory. The
        /// comparison is ordinal, so a case difference counts as outside.
        /// </summary>
        private static bool IsInsideFolder(string baseFolder, string file)
        {
            string root = Path.GetFullPath(string.IsNullOrEmpty(baseFolder) ? "." : baseFolder);
            if (!root.EndsWith(Path.DirectorySeparatorChar.ToString()) && !root.EndsWith(Path.AltDirectorySeparatorChar.ToString()))
            {
                root += Path.DirectorySeparatorChar;
            }
            string full = Path.GetFullPath(Path.Combine(root, file));
            return full.StartsWith(root, StringComparison.Ordinal);
        }


        private bool IsAllFileDownloaded() 
        {
            bool result = false;
            lock (downloadingFiles) 
            {
                result = downloadingFiles.Count == 0;
            }
            return result;
        }


        /// <summary>
        /// Called from a worker thread. A path not in the list is ignored, and one matching entry
        /// is removed, so the string must match the path passed to BeginDownload.
        /// </summary>
        private void OnFileDownloaded(string filePath)
        {
            lock (downloadingFiles)
            {
                if (downloadingFiles.Contains(filePath)) 
                {
                    downloadingFiles.Remove(filePath);
                }
            }
        }


        /// <summary>
        /// The path is added before the event is queued. Otherwise the completion callback could
        /// arrive before the entry exists, leave it stuck in the list, and stall the final wait.
        /// </summary>
        private void BeginDownload(string url, string file, string md5)
        {     
            lock (downloadingFiles)
            {
                downloadingFiles.Add(file);
            }


            object[] param = { url, file, md5 };
            ThreadEvent downloadEvent = new ThreadEvent();
            downloadEvent.Key = "UpdateDownload";
            downloadEvent.evParams.AddRange(param);
            this.ThreadManager.AddEvent(downloadEvent, OnThreadCompleted);
        }




        /// <summary>
        /// 线程完成
        /// 注意：运行在线程上下文中
        /// </summary>
        /// <param name="data"></param>
        private void OnThreadCompleted(NotiData data)
        {
            // Dispatches on the event name. Each MD5 outcome advances the checked count exactly
            // once, and the wait in OnUpdateResource depends on that.
            switch (data.evName)
            {
                case "UpdateExtract":   //解压一个完成
                    break;
                case "UpdateProgress":  //进度
                    // Each progress event carries a byte increment as a boxed double; any other
                    // numeric type fails the cast.
                    GameStartUI.Instance.OnProgressUpdateResource((double)data.evParams[0]);
                    lock (downloadFileCurrentSizeLockObj)
                    {
                        downloadFileCurrentSize += (double)data.evParams[0];
                    }
                    break;
                case "UpdateDownload":
                    OnFileDownloaded(data.evParams[0].ToString());
                    break;
                case "MD5Match":
                    MD5CheckedFileCount++;
                    break;
                case "MD5NotMatch":
                    string md5NotMatchFile = data.evParams[0].ToString();
                    string md5NotMatchUrl = data.evParams[1].ToString();
                    // Mismatch parameters are the path, URL, size text and expected hash, in that
                    // order. Dictionary.Add throws if the list names the same path twice.
                    double md5NotMatchFileSize = Double.Parse(data.evParams[2].ToString());
                    string md5NotMatchMD5 = data.evParams[3].ToString();
                    lock (updateMap)
                    {
                        updateMap.Add(md5NotMatchFile, new UpdateFileInfo(md5NotMatchUrl, md5NotMatchFileSize, md5NotMatchMD5));
                    }
                    MD5CheckedFileCount++;
                    break;
                case "MD5Empty":
                    MD5CheckedFileCount++;
                    break;
            }
        }



        /// <summary>
        /// 资源初始化结束
        /// </summary>
        public void OnResourceInited()
        {
            //write to local disk the resource version
            WriteResourceVersion();



            // By this point the remote version has been saved, so a restart after this completes
            // skips the download. The start screen is notified only if it still exists.
            if (GameStartUI.Instance != null) 
            {
                GameStartUI.Instance.GameStartReady();
            }
        }




        /// <summary>
        /// 初始化完成，发送链接服务器信息
        /// </summary>
        public void LuaGameStart()
        {
            // Order matters: the script VM starts and two logic scripts load. Then initialize is
            // set, so the per-frame hooks start forwarding, and only after that are the view
            // panels loaded and OnInitOK called.
            LuaManager.Start();


            LuaManager.DoFile("Logic/Network");      
            LuaManager.DoFile("Logic/GameManager");    



            initialize = true;


            // Each returned name is trimmed, blank names are skipped, and 'Panel' is appended
            // under View/; for example, ' Main ' loads 'View/MainPanel'.
            object[] results = CallMethod("LuaScriptPanel");

            foreach (object fileName in results)
            {
                
                string viewFileName = fileName.ToString().Trim();

                if (string.IsNullOrEmpty(viewFileName)) {
                    continue;
                }


                viewFileName += "Panel";
                LuaManager.DoFile("View/" + viewFileName);
            }

            CallMethod("OnInitOK", gameObject);
        }



        /// <summary>
        /// 线程失败
        /// </summary>
        /// <param name="file"></param>
        private void OnUpdateFailed(string file)
        {
            string message = "更新失败!>" + file;
            facade.SendMessageCommand("UpdateMessage", message);
        }




        /// <summary>
        /// base.Update runs first. Script frame updates are forwarded only after LuaGameStart has
        /// set initialize, and the same holds in LateUpdate and FixedUpdate.
        /// </summary>
        private void Update()
        {
			base.Update ();
            if (this.LuaManager != null && initialize)
            {
                this.LuaManager.Update();
            }

            // Consumes the flag once, so the second cleanup step runs one frame after
            // CleanNotification.
            if (mNeedCleanNotificationStep2) 
            {
                mNeedCleanNotificationStep2 = false;
                CleanNotification_Step2();
            }



            // Android 设备的返回键
            if (Input.GetKeyDown(KeyCode.Escape) && Application.platform == RuntimePlatform.Android)
            {
                // On Android, Escape is the back key; the native activity shows its own exit
                // dialog.
                showEndGameDialog();
            }
        }

        private void LateUpdate()
        {
            if (this.LuaManager != null && initialize)
            {
                this.LuaManager.LateUpdate();
            }
        }

        private void FixedUpdate()
        {
            if (this.LuaManager != null && initialize)
            {
                this.LuaManager.FixedUpdate();
            }
        }

        /// <summary>
        /// The script side is told first, while its managers still exist. Then Instance is cleared,
        /// the network and script VM are released, and the managers and the StartUp command are
        /// removed from the Facade by name.
        /// </summary>
        private void OnDestroy()
        {
            CallMethod("OnDestroy");
            Instance = null;

            if (NetManager != null) {
                NetManager.Unload();
            }
            if (LuaManager != null) {
                LuaManager.Destroy();
            }


            //注销lua里面能用的管理器
            Singleton<Facade>.Instance.RemoveManager("LuaScriptMgr");
            Singleton<Facade>.Instance.RemoveManager("PanelManager");
            Singleton<Facade>.Instance.RemoveManager("MusicManager");
            Singleton<Facade>.Instance.RemoveManager("TimeManager");
            Singleton<Facade>.Instance.RemoveManager("ResourceManager");
            Singleton<Facade>.Instance.RemoveManager("ThreadManager");
            Singleton<Facade>.Instance.RemoveManager("GameManager");
            Singleton<Facade>.Instance.RemoveCommand("StartUp");
        }


        /// <summary>
        /// Purchase results are passed to the script side by name, unchanged.
        /// </summary>
        public void IAPSuccess(string receipt) 
        {
            CallMethod("IAPSuccess", receipt);
        }

        public void IAPFailed() 
        {
            CallMethod("IAPFailed");
        }

        public void OnLuaStart() 
        {
            if (GameStartUI.Instance != null) 
            {
                GameStartUI.Instance.DestroySelf();
            }
        }


        /// <summary>
        /// Pausing pauses the ad SDK. Resuming resumes it and cancels every notification issued so
        /// far.
        /// </summary>
        private void OnApplicationPause(bool pauseStatus)
        {
            CallMethod("OnApplicationPause", pauseStatus);

            if (pauseStatus)
            {
                Vungle.onPause();
            }
            else {
                Vungle.onResume();
                CleanNotification();
            }
        }



        /// <summary>
        /// Schedules a notification for today at the given hour, on the hour; if that time has
        /// passed, nothing is scheduled. Hours outside 0..23 make the DateTime constructor throw.
        /// Example: hour 20 at 18:30 gives a delay of about 5400 seconds.
        /// </summary>
        public void NotificationMessage(string message, int hour, bool isRepeatDay)
        {
            int year = System.DateTime.Now.Year;
            int month = System.DateTime.Now.Month;
            int day = System.DateTime.Now.Day;


            DateTime newDate = new DateTime(year, month, day, hour, 0, 0);
            NotificationMessage(message, newDate, isRepeatDay);
        }

        /// <summary>
        /// Example: nextSeconds 300 schedules five minutes from now; zero or a negative value
        /// schedules nothing.
        /// </summary>
        public void NotificationMessage(string message, int nextSeconds)
        {
            System.DateTime newDate = System.DateTime.Now.AddSeconds(nextSeconds);
            NotificationMessage(message, newDate, false);
        }

        /// <summary>
        /// Only future times are sent. Each gets the next id from mNotifyCount, and the delay is
        /// truncated to whole seconds, so 90.7 s becomes 90.
        /// </summary>
        public void NotificationMessage(string message, System.DateTime newDate, bool isRepeatDay)
        {
            if (newDate > DateTime.Now)
            {
                mNotifyCount += 1;
                long secondDelta = (long)(newDate - DateTime.Now).TotalSeconds;
                LocalNotification.SendNotification(mNotifyCount, secondDelta, "妖怪手帐", message, new Color32(0xff, 0x44, 0x44, 255), true, true, true, "", LocalNotification.NotificationExecuteMode.Inexact);
            }
        }


        /// <summary>
        /// Cancels ids 1 through mNotifyCount, the full range NotificationMessage hands out, then
        /// restarts numbering; after three sends, ids 1, 2 and 3 are cancelled.
        /// </summary>
        private void CleanNotification() 
        {
            for (int i = 0; i < mNotifyCount; i++) 
            {
                LocalNotification.CancelNotification(i+1);
            }

            mNotifyCount = 0;

            mNeedCleanNotificationStep2 = true;
        }

        private void CleanNotification_Step2() 
        {
        }

        /// <summary>
        /// Stores the script's save string on the shared game data and writes it to disk at once;
        /// GetLuaSaveData reads the same field.
        /// </summary>
        public void Save(string luaSaveData) 
        {
            Singleton<LocalDataManager>.Instance.gameData.luaSaveData = luaSaveData;
            Singleton<LocalDataManager>.Instance.Save();
        }

        /// <summary>
        /// load the lua save data from local disk. for lua method use.
        /// </summary>
        /// <returns>lua save data</returns>
        public string GetLuaSaveData() 
        {
            return Singleton<LocalDataManager>.Instance.gameData.luaSaveData;
        }

        /// <summary>
        /// Forwards to the start screen, or logs a message when the screen is gone.
        /// </summary>
        public void OnLuaDataCheck(bool hasAccount, int platformType) 
        {
            if (GameStartUI.Instance != null)
            {
                GameStartUI.Instance.OnLuaDataCheck(hasAccount, platformType);
            }
            else
            {
                Debug.Log("GameStartUI no exist!");
            }
        }

        /// <summary>
        /// Load the Lua game.
        /// </summary>
        public void LuaEnterGame(int platformType, string account, string accountToken, string accountExtraInfo)
        {
            // While an account bind before login is in progress, the account goes to
            // Bind3rdBeforeLogin instead, and accountExtraInfo is not passed on.
            if (mIsAccountBindingBeforeLogin)
            {
                CallMethod("Bind3rdBeforeLogin", platformType, account, accountToken);
            }
            else 
            {
                CallMethod("EnterGame", platformType, account, accountToken, accountExtraInfo);
            }
        }

        /// <summary>
        /// 使用微信账户登录时
        /// </summary>
        public void Bind3rdPlatform_CSharp(int platformType)
        {
            // Clears any stored authorization for the platform, then requests user info.
            // platformType is the app's own code, mapped through GetPlatformTypeFromSelfDefine.
            ShareManager.Instance.CancelAuthorize( ShareManager.GetPlatformTypeFromSelfDefine(platformType) );
            ShareManager.Instance.GetUserInfo( ShareManager.GetPlatformTypeFromSelfDefine(platformType) );
        }

        public void Login3rdError() 
        {
            if (GameStartUI.Instance != null) 
            {
                // In bind mode the error is reported on the bind flow. Otherwise the wait state
                // ends and the start buttons reappear, so the player can try again; Login3rdCancel
                // follows the same split.
                if (mIsAccountBindingBeforeLogin)
                {
                    GameStartUI.Instance.Bind3rdError("登录微信账号时发生错误。");
                }
                else {
                    GameStartUI.Instance.Wait3rdPlatformEnd();
                    GameStartUI.Instance.GameStartButtons.SetActive(true);
                    GameStartUI.Instance.SetInfo("操作出错");
                }
            }
        }

        public void Login3rdCancel() 
        {
            if (GameStartUI.Instance != null)
            {
                if (mIsAccountBindingBeforeLogin)
                {
                    GameStartUI.Instance.Bind3rdError("您取消了微信登录。");
                }
                else
                {
                    GameStartUI.Instance.Wait3rdPlatformEnd();
                    GameStartUI.Instance.GameStartButtons.SetActive(true);
                    GameStartUI.Instance.SetInfo("操作取消");
                }
            }
        }

        /// <summary>
        /// Returns the folder where a bare screenshot file name ends up: the project root in the
        /// editors (dataPath with '/Assets' removed) and persistentDataPath on device. Other
        /// platforms get '/' plus the name.
        /// </summary>
        public string GetFullCaptureFileName() 
        {
            string resultFolder = string.Empty;
            switch (Application.platform) 
            {
                case RuntimePlatform.OSXEditor:
                    resultFolder = Application.dataPath;
                    resultFolder = resultFolder.Replace("/Assets", null);
                    break;
                case RuntimePlatform.IPhonePlayer:
                    resultFolder = Application.persistentDataPath;
                    break;
                case RuntimePlatform.WindowsEditor:
                    resultFolder = Application.dataPath;
                    resultFolder = resultFolder.Replace("/Assets", null);
                    break;
                case RuntimePlatform.Android:
                    resultFolder = Application.persistentDataPath;
                    break;
            }

            return resultFolder + "/" + AppConst.CaptureFileName;
        }

        /// <summary>
        /// Chooses between the local capture file and an online image URL as the image source.
        /// </summary>
        private ShareContent CreateShareContent(string title, string text, bool isLocalImage, string url) 
        {
            if (isLocalImage)
            {
                string localImagePath = GetFullCaptureFileName();
                return ShareManager.Instance.CreateShareContentWithLocalImage(text, title, localImagePath);
            }
            else
            {
                return ShareManager.Instance.CreateShareContent(text, title, url);
            }
        }


        /// <summary>
        /// Turns the SDK result into a string for OnShareResult; any other value becomes 'None'.
        /// </summary>
        private void ShareResultHandler(ShareSdkResult result) 
        {
            string resultString = string.Empty;
            if (result == ShareSdkResult.Success)
            {
                resultString = "Success";
            }
            else if (result == ShareSdkResult.Cancel)
            {
                resultString = "Cancel";
            }
            else if (result == ShareSdkResult.Fail)
            {
                resultString = "Fail";
            }
            else
            {
                resultString = "None";
            }
            CallMethod("OnShareResult", resultString);
        }


        public void ShareContentWithLocalImage(string title, string text, bool isLocalImage, string url) 
        {
            //take screen capture only on SYNC mode (non-RealTime mode)            
            StartCoroutine(CoroutineShare(title, text, isLocalImage, url));
        }

        public void ShareContentWithOnlineImage(string title, string text, string url) 
        {
            ShareContent content = CreateShareContent(title, text, false, url);
            ShareManager.Instance.DoShare(ShareResultHandler, content);
        }

        public void ShareGameToFriend(string title, string text, bool isLocalImage, string imageUrl, string shareUrl) 
        {
            // A local image means the screen is captured first; otherwise the given image URL is
            // used. Both paths target QQ, WeChat and WeChat Moments.
            if (isLocalImage)
            {
                StartCoroutine(CoroutineShareGame(title, text, shareUrl));
            }
            else 
            {
                ShareContent content = ShareManager.Instance.CreateShareGameContent(title, text, imageUrl, shareUrl);
                PlatformType[] platforms = new PlatformType[]{ PlatformType.QQ, PlatformType.WeChat, PlatformType.WeChatMoments };
                ShareManager.Instance.DoShare(platforms, ShareResultHandler, content);
            }
        }

        /// <summary>
        /// Waits 0.2 s before capturing, then 1 s more. CaptureScreenshot writes its file after the
        /// frame ends, so the delay gives the file time to exist before the share reads it from
        /// GetFullCaptureFileName.
        /// </summary>
        private IEnumerator CoroutineShare(string title, string text, bool isLocalImage, string url)
        {
            // wait for graphics to render
            yield return new WaitForSeconds(0.2f);
            // capture screen content
            Application.CaptureScreenshot(AppConst.CaptureFileName);

            // wait for graphics to render
            yield return new WaitForSeconds(1);
            // prepare share content
            ShareContent content = CreateShareContent(title, text, true, string.Empty);
            // share
            ShareManager.Instance.DoShare(ShareResultHandler, content);
        }

        private IEnumerator CoroutineShareGame(string title, string text, string shareUrl) 
        {
            yield return new WaitForSeconds(0.2f);
            // capture screen content
            Application.CaptureScreenshot(AppConst.CaptureFileName);

            // wait for graphics to render
            yield return new WaitForSeconds(1);
            ShareContent content = ShareManager.Instance.CreateShareGameContentWithLocalImage(title, text, GetFullCaptureFileName(), shareUrl);
            PlatformType[] platforms = new PlatformType[]{ PlatformType.QQ, PlatformType.WeChat, PlatformType.WeChatMoments };
            ShareManager.Instance.DoShare(platforms, ShareResultHandler, content);
        }








        /// <summary>
        /// Fetches the running Android activity from UnityPlayer.currentActivity; this is only
        /// meaningful on Android.
        /// </summary>
        public AndroidJavaObject GetJavaActivity()
        {
            AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            return jc.GetStatic<AndroidJavaObject>("currentActivity");
        }

        private void showEndGameDialog()
        {
            AndroidJavaObject currentActivity = GetJavaActivity();
            if (currentActivity != null)
            {
                currentActivity.Call("showEndGameDialog");
            }
        }

        /// <summary>
        /// On Android this asks the native activity; other platforms get the fixed value '1.0'.
        /// </summary>
        public string GetManifestVersionName()
        {
            if (Application.platform == RuntimePlatform.Android)
            {
                AndroidJavaObject currentActivity = GetJavaActivity();
                return currentActivity.Call<string>("getManifestVersionName");
            }
            else
            {
                return "1.0";
            }
        }

        /// <summary>
        /// On Android this asks the native activity; other platforms get 0.
        /// </summary>
        public int GetManifestVersionCode()
        {
            if (Application.platform == RuntimePlatform.Android)
            {
                AndroidJavaObject currentActivity = GetJavaActivity();
                return currentActivity.Call<int>("getManifestVersionCode");
            }
            else
            {
                return 0;
            }
        }

        public void SetLogReceive(bool isOn) 
        {
            // Turning on twice or off twice changes nothing. While attached, each Unity log
            // message is forwarded to OnLogReceived with its stack trace and type.
            if (isOn)
            {
                if (!isLogReceiveOn)
                {
                    isLogReceiveOn = true;
                    Application.logMessageReceived += OnLogReceived;
                }
            }
            else {
                if (isLogReceiveOn)
                {
                    isLogReceiveOn = false;
                    Application.logMessageReceived -= OnLogReceived;
                }
            }
        }

        private void OnLogReceived(string logString, string stackTrace, LogType logType) 
        {
            CallMethod("OnLogReceived", logString, stackTrace, logType); 
        }






        /// <summary>
        /// Returns the native activity's answer on Android and an empty string elsewhere.
        /// </summary>
        public string Refresh3rdPlatformLoginInfo(int platformID)
        {
            if (Application.platform == RuntimePlatform.Android)
            {
                AndroidJavaObject currentActivity = GetJavaActivity();
                return currentActivity.Call<string>("refresh3rdPlatformLoginInfo", platformID);
            }
            else
            {
                return string.Empty;
            }
        }





        private void OnForceUserLogout(string errorInfo) 
        {
            CallMethod("OnForceUserLogout", errorInfo);
        }

        public void UserLogout() 
        {

        }

        public void UploadUserDataToThirdPlatform(string userId, string roleName, string roleTime, string balance, string eventName) 
        {
            
        }

        public void AntiAddictionApiCheck() 
        {
            
        }

        public void AskCertification() 
        {
            // Certification prompts and results are shown only while the start screen still
            // exists.
            if (GameStartUI.Instance != null) 
            {
                GameStartUI.Instance.AskCertification();
            }
        }

        public void SkipCertification()
        {
            CallMethod("SkipCertification");
        }


        public void DoCertification(string name, string id)
        {
            CallMethod("DoCertification", name, id);
        }

        public void DoCertificationBeforeLogin(string name, string id)
        {
            CallMethod("DoCertificationBeforeLogin", name, id);
        }

        public void CertificationSucceed() 
        {
            if (GameStartUI.Instance != null) 
            {
                GameStartUI.Instance.CertificationSucceed();
            }
        }

        /// <summary>
        /// some thing need to be done after certification succeed.
        /// </summary>
        public void PostCertificationSucceed() 
        {
            CallMethod("PostLogin");
        }

        public void CertificationFail(string errorMessage) 
        {
            if (GameStartUI.Instance != null)
            {
                GameStartUI.Instance.CertificationFail(errorMessage);
            }
        }

        public void LoginFail(string errorMessage) 
        {
            if (GameStartUI.Instance != null)
            {
                GameStartUI.Instance.LoginFail(errorMessage);
            }
        }

        public void BindAccountBeforeLogin() 
        {
            // Enters bind mode and starts the third-party flow with platform code 2. Later
            // callbacks check mIsAccountBindingBeforeLogin to route their results.
            mIsAccountBindingBeforeLogin = true;
            Bind3rdPlatform_CSharp(2);
        }

        public void Bind3rdBeforeLoginSucceed() 
        {
            // Leaving bind mode here restores normal routing in LuaEnterGame and the error
            // handlers; Bind3rdBeforeLoginFail leaves the flag set.
            mIsAccountBindingBeforeLogin = false;
            if (GameStartUI.Instance != null) 
            {
                GameStartUI.Instance.Bind3rdSucceed();
            }
        }

        public void Bind3rdBeforeLoginFail(string errorMessage) 
        {
            if (GameStartUI.Instance != null) 
            {
                GameStartUI.Instance.Bind3rdError(errorMessage);
            }
        }

        public void Login3rdFail(string errorMessage) 
        {
            if (GameStartUI.Instance != null)
            {
                GameStartUI.Instance.Login3rdFail(errorMessage);
            }
        }







        #region VUNGLE AD SDK HANDLER



        private void InitVungleAdEventCallbacks()
        {
            // Availability only ever sets the flag, and it is cleared after each finished ad. The
            // script reward call fires only for completed views.
            Vungle.adPlayableEvent += (adIsAvailable) =>
            {
                if (adIsAvailable) 
                {
                    isVungleAdReady = true;
                }
            };


            // event handler for when someone has finished viewing an ad
            Vungle.onAdFinishedEvent += (args) =>
            {
                if (args.IsCompletedView) 
                {
                    VungleAdViewed();
                }
                //Notice user must init ad next time.
                isVungleAdReady = false;
            };
        }


        public bool GetIsVungleAdReady() 
        {
            return isVungleAdReady;
        }

        /// <summary>
        /// play the Vungle ad.
        /// </summary>
        public void PlayVungleAd() 
        {
            Vungle.playAd(false, string.Empty, 6);
        }


        private void VungleAdViewed()
        {
            CallMethod("VungleAdViewed");
        }


        #endregion




        #region GUANGDIANTONG AD SDK HANDLER


        /// <summary>
        /// On Android this asks the native activity whether an ad is loaded. Other platforms report
        /// false, and PlayGuangdiantongAd does nothing there.
        /// </summary>
        public bool GetIsGuangdiantongAdReady() 
        {
            if (Application.platform == RuntimePlatform.Android)
            {
                AndroidJavaObject currentActivity = GetJavaActivity();
                return currentActivity.Call<bool>("isAdLoaded");
            }
            else
            {
                return false;
            }
        }


        public void PlayGuangdiantongAd() 
        {
            if (Application.platform == RuntimePlatform.Android)
            {
                AndroidJavaObject currentActivity = GetJavaActivity();
                currentActivity.Call("showAd");
            }
        }


        private void GuangdiantongAdViewed()
        {
            CallMethod("GuangdiantongAdViewed");
        }


        #endregion


    }
}
