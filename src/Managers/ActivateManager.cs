/*
 * Stores and checks this device's product activation in two AES-encrypted JSON files in a hidden
 * folder at the root of the drive the application starts from. One file holds the activation
 * details and the other holds the last server verdict. Activate and UpdateActiveInfo both go
 * through RequestActivateInfo, which posts a signed request to the platform, then writes the
 * activation file (on success) and the verdict file through WriteActivateInfo and
 * WriteServerVaild. CheckActivateStatus and Verify only read those files back through
 * GetActivateInfo and GetServerVaild, so they reflect whatever the last server call stored.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using K12SmartLessonForPad.ScreenDevice.Models;
using K12SmartLessonForPad.ScreenDevice.Models.Constants;
using K12SmartLessonForPad.ScreenDevice.Utilities;
using K12SmartLessonForPad.Utility.Tools;
using K12SmartLessonForPad.ScreenDevice.Models.EventModels;
using Newtonsoft.Json;
using System.IO;
using System.Windows.Forms;

namespace K12SmartLessonForPad.ScreenDevice.Managers
{
    public class ActivateManager
    {
        private static ActivateManager _instance;
        /// <summary>
        /// Folder and file names are joined to the drive root, so every install started from the
        /// same drive shares one record.
        /// </summary>
        const string rootFolder = ".SmartLessonConfig";
        const string dataFileName = "ScreenDevice.Data.record";
        const string serverVaildFileName = "ScreenDevice.Server.record";
        private ActivateManager()
        {

        }

        public static ActivateManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new ActivateManager();
                }
                return _instance;
            }
        }
        /// <summary>
        /// For a startup path such as D:\App\bin, GetPathRoot gives D:\ and this yields
        /// D:\.SmartLessonConfig\ScreenDevice.Data.record.
        /// </summary>
        string DataFullFilePath
        {
            get
            {
                var root = Path.GetPathRoot(Application.StartupPath);
                string dataFile = System.IO.Path.Combine(root, rootFolder, dataFileName);
                return dataFile;
            }
        }

        string ServerVaildFullFilePath
        {
            get
            {
                var root = Path.GetPathRoot(Application.StartupPath);
                string dataFile = System.IO.Path.Combine(root, rootFolder, serverVaildFileName);
                return dataFile;
            }
        }

        /// <summary>
        /// Returns null when the file is missing or when reading, decrypting or deserializing
        /// fails; failures are logged rather than thrown, so callers only ever see null.
        /// </summary>
        public ActivateModel GetActivateInfo()
        {
            try
            {
                if (!File.Exists(DataFullFilePath))
                {
                    return null;
                }
                string content = File.ReadAllText(DataFullFilePath);
                var decryString = AESHelper.DecryptAes(content);
                var model = JsonConvert.DeserializeObject<ActivateModel>(decryString);
                return model;
            }
            catch (Exception ex)
            {
                LoggerManager.LogInstance.Error("ActivateManager:GetActivateInfo", ex);
            }
            return null;
        }

        /// <summary>
        /// Not wrapped in try/catch: IO or encryption errors propagate to the caller, which for
        /// RequestActivateInfo turns them into its network-failure result.
        /// </summary>
        void WriteActivateInfo(ActivateModel model)
        {
            // File.WriteAllText does not create directories, so the folder must exist before the
            // write.
            CheckConfigFloder();
            string json = JsonConvert.SerializeObject(model);
            var content = AESHelper.EncryptAes(json);
            File.WriteAllText(DataFullFilePath, content);
        }

        /// <summary>
        /// Same read-and-decrypt path as GetActivateInfo, but errors are swallowed without logging,
        /// so a corrupt file and a missing file both give null.
        /// </summary>
        public ServerVaildRecordModel GetServerVaild()
        {
            try
            {
                if (!File.Exists(ServerVaildFullFilePath))
                {
                    return null;
                }
                string content = File.ReadAllText(ServerVaildFullFilePath);

                var decryString = AESHelper.DecryptAes(content);

               var model =  JsonConvert.DeserializeObject<ServerVaildRecordModel>(decryString);
                return model;

            }
            catch (Exception)
            {
 
            }
            return null;
        }

        void WriteServerVaild(ServerVaildRecordModel model)
        {
            CheckConfigFloder();

            string json = JsonConvert.SerializeObject(model);
            var content = AESHelper.EncryptAes(json);
            File.WriteAllText(ServerVaildFullFilePath, content);
        }

        /// <summary>
        /// Runs before every write; the System and Hidden flags are OR-ed onto the existing
        /// attributes each time, so repeated calls leave them unchanged.
        /// </summary>
        void CheckConfigFloder()
        {
            var root = Path.GetPathRoot(Application.StartupPath);

            string dir = System.IO.Path.Combine(root, rootFolder);
            bool exists = System.IO.Directory.Exists(dir);
            if (!exists)
            {
                System.IO.Directory.CreateDirectory(dir);
            }
            System.IO.FileAttributes attri = File.GetAttributes(dir);
            File.SetAttributes(dir, attri | FileAttributes.System | FileAttributes.Hidden);
        }

        /// <summary>
        /// When firstActive is false, an invalid server answer returns early and leaves both files
        /// untouched; when true, the flow continues and an invalid answer is recorded in the
        /// verdict file. A response with Data but no expiry date also returns before anything is
        /// written.
        /// </summary>
        private async Task<ServerVerifyResult> RequestActivateInfo(string code, string machineCode, string schoolCode, bool firstActive = true)
        {
            try
            {
                ActivateModel activateInfo = new ActivateModel();

                Random r = new Random();

                code = code.Trim();

                PlatformActivateRequestModel requestModel = new PlatformActivateRequestModel();
                requestModel.ActiveCode = code;
                requestModel.MachineCode = machineCode;
                requestModel.SchoolCode = schoolCode;
                // Random.Next's upper bound is exclusive, so the code is a number from 1 to 9999,
                // sent both in clear and RSA-encrypted in Secret with the embedded public key.
                requestModel.Code = r.Next(1, 10000).ToString();
                requestModel.Secret =
                    RASHelper.RASEncryption(requestModel.Code, "<RSAKeyValue><Modulus>y+NU43Jy2DxCgdxAhZhjNFz632TpBOrfq0fhztY9EiNvpbGRQDbTgNc/YbaHAW2Hc8qHN6Gcmr//VBgdRxWdfYXoUVB0b/nmqQRNi5hQMW+nwHZSkWDj5ZntDIb/ZPdtTLK9tFITjb8AUetNmi6AkcucoNdkT0raYQFsGIKmy3wVtgyhHEh+E5cX+Sn1DYMM6qkKASEcpnBad3AeHo2dIGbBUVR0oHGGcXGLrLZRCaCkYPfNe/9CjwKpWrP5mZl/8XKDo2XTHmrdwzuvObYulZ+9OwSpI9rqbrDHpugvEGhVZGXWfWK7nLbG0HDFSyyFogSt/7wL3XUN6i14DnKWAw==</Modulus><Exponent>AQAB</Exponent></RSAKeyValue>");
                string requestJson = JsonConvert.SerializeObject(requestModel);

                // The whole request JSON travels as a single form field named macinfo.
                FormUrlEncodedContent content = new FormUrlEncodedContent(new Dictionary<string, string>() { 
                    {
                        "macinfo",requestJson
                    }
                });

                string responseJson = await HttpClientHelper.Post(GlobalConfigConstant.SoftwareBindUrl, content);
                PlatformActivateModel activateModel = JsonConvert.DeserializeObject<PlatformActivateModel>(responseJson);

                // A null model means the response body deserialized to nothing, which is reported
                // as a network-type error.
                if(activateModel == null)
                {
                    return new ServerVerifyResult(ServerVerifyResult.ErrorType.Network,false,"平台验证发生错误");
                }

                if (!firstActive)
                {
                    if (!activateModel.IsValid)
                        return new ServerVerifyResult(ServerVerifyResult.ErrorType.Network, false, activateModel.ErrorMsg);
                }

                if (activateModel.Data != null && string.IsNullOrWhiteSpace(activateModel.Data.ExpiredDate))
                {
                    LoggerManager.LogInstance.Debug(responseJson);
                    return new ServerVerifyResult(ServerVerifyResult.ErrorType.Network, false, "平台未返回过期时间");
                }

                // Only a valid response with Data replaces the activation file; the stored school
                // code comes from the server reply, not from the schoolCode argument.
                if (activateModel.IsValid && activateModel.Data != null)
                {
                    ActivateModel model = new ActivateModel();
                    model.SchoolCode = activateModel.Data.SchoolCode;
                    model.MachineCode = machineCode;
                    model.ActiveCode = code;
                    model.Level = (ActivateModel.ProductLevel)activateModel.Data.Mode;
                    model.ExpirationDate = K12SmartLessonForPad.Utility.TimeUtils.ConvertUnixToDataTime(activateModel.Data.ExpiredDate);
                    WriteActivateInfo(model);
                }

                // The verdict file is written even when the server rejects the code, which is what
                // later makes CheckActivateStatus report the code as void.
                ServerVaildRecordModel record = new ServerVaildRecordModel();
                record.IsVaild = activateModel.IsValid;
                record.ErrorMsg = activateModel.ErrorMsg;
                WriteServerVaild(record);
                return new ServerVerifyResult(ServerVerifyResult.ErrorType.None, activateModel.IsValid, activateModel.ErrorMsg);
            }
            catch (Exception ex)
            {
                LoggerManager.LogInstance.Error("ActivateManager:RequestActivateInfo", ex);
            }

            return new ServerVerifyResult(ServerVerifyResult.ErrorType.Network, false, "网络异常,授权失败");
        }



        /// <summary>
        /// Returns the event unchanged straight away; the check in Verify runs on a background task
        /// and its outcome is not passed back.
        /// </summary>
        public PadActivateModel EventHandle(PadActivateModel evt)
        {
            Task.Factory.StartNew(() =>
                {
                    Verify(evt);
                });
            return evt;
        }

        void Verify(PadActivateModel padModel)
        {
            try
            {
                var activateInfo = GetActivateInfo();
                var serverVaildRecord = GetServerVaild();
                string schoolCode = string.Empty;
            
                if (activateInfo != null)
                {
                    Console.WriteLine(activateInfo.ExpirationDate);
                }
            }
            catch (Exception ex)
            {
                LoggerManager.LogInstance.Error("验证权限是发生异常", ex);
            }
        }

        /// <summary>
        /// Re-verifies the stored activation code and machine code with the server; GetActivateInfo
        /// already turns unreadable files into null, so those cases end in the Local null branch.
        /// </summary>
        public async Task<ServerVerifyResult> UpdateActiveInfo()
        {
            ActivateModel activateInfo = new ActivateModel();
            string schoolCode = string.Empty;
            string code;
            string machineCode;

            try
            {
                activateInfo = GetActivateInfo();

                if (activateInfo == null)
                {
                    LoggerManager.LogInstance.Info("获取本地激活码数据失败");
                    return new ServerVerifyResult(ServerVerifyResult.ErrorType.Local, false, "获取激活信息失败");
                }
            }
            catch (Exception ex)
            {
                LoggerManager.LogInstance.Error("获取本地数据失败，本地数据疑似被篡改", ex);
                return new ServerVerifyResult(ServerVerifyResult.ErrorType.Local, false, "获取本地数据失败，本地数据疑似被篡改");
            }

            code = activateInfo.ActiveCode;
            machineCode = activateInfo.MachineCode;
            // School code is sent empty here and firstActive is true, so an invalid answer is
            // still recorded in the verdict file.
            var result = await RequestActivateInfo(code, machineCode, schoolCode, true);

            return result;
        }

        /// <summary>
        /// A previously stored machine code is reused so the same device identity is sent on
        /// reactivation; a fresh one is generated only when none is stored.
        /// </summary>
        public async Task<ServerVerifyResult> Activate(string code, string schoolCode)
        {
            ActivateModel activateInfo = GetActivateInfo();

            string machineCode = string.Empty;

            if (activateInfo == null || string.IsNullOrWhiteSpace(activateInfo.MachineCode))
            {
                machineCode = MachineCodeHelper.Instance.GetMachineCode();
            }
            else
            {
                machineCode = activateInfo.MachineCode;
            }

            // firstActive is true only when no activation file could be read, so a renewal attempt
            // with a bad code returns early without overwriting the stored records.
            var result = await RequestActivateInfo(code, machineCode, schoolCode, activateInfo == null);
            return result;


        }

        /// <summary>
        /// Order of checks: no activation file, then a negative server verdict, then days left; any
        /// exception yields an invalid result asking to see the log.
        /// </summary>
        public NofifyExpiredTimeModel CheckActivateStatus()
        {

            try
            {
                var activateInfo = GetActivateInfo();
                var serverVaildRecord = GetServerVaild();

                if (activateInfo == null)
                {
                    return new NofifyExpiredTimeModel() { IsVaild = false, Msg = "未激活" };
                }

                if (!serverVaildRecord.IsVaild)
                {
                    return new NofifyExpiredTimeModel() { IsVaild = false, Msg = "激活码已作废/已过期" };
                }

                if (activateInfo.ExpirationDate.HasValue)
                {
                    var d = activateInfo.ExpirationDate.Value - DateTime.Now;
                    // The cast truncates toward zero: 12.7 days left gives 12, 0.4 gives 0
                    // (reported as expiring tomorrow), and a negative value only appears once at
                    // least one full day has passed, e.g. -1.2 gives -1.
                    var day = (int)d.TotalDays;

                    if (day >= 0 && day <= 30)
                    {
                        return new NofifyExpiredTimeModel()
                        {
                            IsVaild = true,
                            Msg = day == 0 ? "软件明天到期" : "还有" + day + "天到期"
                        };
                    }
                    else if (day < 0)
                    {
                        return new NofifyExpiredTimeModel()
                        {
                            IsVaild = false,
                            Msg = "智慧课堂已到期"
                        };
                    }
                }

                // Reached with more than 30 days left or no expiry date at all, both treated as
                // valid with no message.
                return new NofifyExpiredTimeModel() { IsVaild = true, Msg = string.Empty };

            }
            catch (Exception ex)
            {
                LoggerManager.LogInstance.Error(ex);
                return new NofifyExpiredTimeModel() { IsVaild = false, Msg = "验证失败,请查看日志" };
            }

        }

        public class NofifyExpiredTimeModel
        {
            public bool IsVaild { get; set; }

            public string Msg { get; set; }
        }


    }
}
