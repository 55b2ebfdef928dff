using K12SmartLesson.Common.Helpers;
using K12SmartLessonForPad.ScreenDevice.Managers;
using K12SmartLessonForPad.ScreenDevice.Models;
using K12SmartLessonForPad.ScreenDevice.Models.Constants;
using K12SmartLessonForPad.ScreenDevice.SuperSocket.CommandModels;
using K12SmartLessonForPad.ScreenDevice.SuperSocketScreen.Models;
using Newtonsoft.Json;
using SuperSocket.SocketBase;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace K12SmartLessonForPad.ScreenDevice.SuperSocket
{
    public class K12SessionFactory
    {
        public static List<K12SocketSession> Sessions {
            get { lock (_lock) return _clientsDict.Values.ToList(); }
        }


        static object _lock = new object();

        static Dictionary<string, K12SocketSession> _clientsDict = new Dictionary<string, K12SocketSession>();

        public static void AddClient(string kid,K12SocketSession session)
        {
            if (string.IsNullOrWhiteSpace(kid))
                return;
            lock (_lock)
            {
                //如果已包含Kid，说明出现异常
                //1、顶号（关闭之前的id，更新客户端）
                if (_clientsDict.ContainsKey(kid))
                {
                    UpdateClient(kid,session);
                    return;
                }

                _clientsDict.Add(kid, session);

            }
        }

        public static void RemoveClient(string kid, K12SocketSession session)
        {
            if (string.IsNullOrWhiteSpace(kid))
                return;
            lock (_lock)
            {
                if (_clientsDict.Keys.Contains(kid) && session == _clientsDict[kid])
                {
                    _clientsDict.Remove(kid);
                }
            }
        }

        static void UpdateClient(string kid,K12SocketSession client)
        {
            if (string.IsNullOrWhiteSpace(kid))
                return;
            if (_clientsDict.Keys.Contains(kid))
            {
                var preSession = _clientsDict[kid];
                if (preSession == client)
                {
                    return;
                }

                var cmdJson = JsonConvert.SerializeObject(new PadBasicModel<DisconnectModel>(90, new DisconnectModel(DisconnectModel.DisconnectType.RepeatLogin)));

                var bytes = cmdJson.MessageToBytes("81");
                preSession.TrySend(bytes, 0, bytes.Length);

                preSession.Close(CloseReason.ServerClosing);


                LoggerManager.LogInstance.Info($"相同Kid登陆:{preSession.Kid}。OldIP:{preSession.RemoteEndPoint.Address.ToString()},NewIP{client.RemoteEndPoint.Address.ToString()}");
                _clientsDict[kid] = client;
            }
        }

        public static void SendMessage(string kid, byte[] message)
        {
            if (string.IsNullOrWhiteSpace(kid))
                return;
            if (_clientsDict.Keys.Contains(kid))
            {
                if (_clientsDict[kid].Connected)
                {
                    _clientsDict[kid].Send(message, 0, message.Length);
                }
            }
        }


        public static void SendMessageWithoutKid(string kid, byte[] message)
        {
            foreach (var pair in _clientsDict)
            {
                if (pair.Key != kid)
                {
                    if (_clientsDict[pair.Key].Connected)
                        _clientsDict[pair.Key].Send(message, 0, message.Length);
                }
            }
        }

        public static void SendAllMessage(byte[] message)
        {
            foreach (var pair in _clientsDict.Select(p => new
            {
                p.Key,
                p.Value
            }))
            {
                if (pair.Value.Connected)
                    pair.Value.Send(message, 0, message.Length);
            }
        }

        public static void MonitorHeartBeatTime()
        {
            try
            {
                var needRemoveKeyList = new List<string>();

                if (_clientsDict.Count == 0)
                    return;

                for (int i = 0; i < _clientsDict.Count; i++)
                {
                    if (_clientsDict.ElementAt(i).Value.Connected)
                    {
                        DateTime now = DateTime.Now;

                        var nextTime = _clientsDict.ElementAt(i).Value.HeartBeatTime.AddSeconds(36);

                        if (now.CompareTo(nextTime) > 0)
                        {
                            Console.WriteLine("执行超时：{0} vs {1}", DateTime.Now, _clientsDict.ElementAt(i).Value.HeartBeatTime);

                            _clientsDict.ElementAt(i).Value.Close(CloseReason.TimeOut);
                            needRemoveKeyList.Add(_clientsDict.ElementAt(i).Key);
                        }
                    }
                }

                if (needRemoveKeyList.Count > 0)
                {
                    foreach (var kid in needRemoveKeyList)
                    {
                        RemoveClient(kid, _clientsDict[kid]);
                    }
                }
            }
            catch (Exception e)
            {
                LoggerManager.LogInstance.Error(e);
            }
        }

        static bool isMonitorStart = false;
        public static void StartSendHeartBeat()
        {
            if (isMonitorStart)
                return;
            isMonitorStart = true;

            Task.Factory.StartNew(() =>
            {
                while (isMonitorStart)
                {
                    try
                    {
                        var cmdJson = JsonConvert.SerializeObject(new PadBasicModel<EmptyPlatformModel>(0, new EmptyPlatformModel()));

                        var bytes = cmdJson.MessageToBytes("81");
                        foreach (var session in _clientsDict.Where(p => p.Value.Connected))
                        {
                            session.Value.TrySend(bytes, 0, bytes.Length);
                        }
                    }
                    catch (Exception)
                    {
                    }

                    Thread.Sleep(1000 * 5);
                }
            });
        }

        public static void StopSendHeartBeat()
        {
            isMonitorStart = false;
        }

        #region 服务端关闭

        public static void ServerClosed()
        {
            try
            {
                //广播服务端断开连接
                var cmdJson = JsonConvert.SerializeObject(new PadBasicModel<DisconnectModel>(90, new DisconnectModel(DisconnectModel.DisconnectType.ServerClosed)));

                var bytes = cmdJson.MessageToBytes("81");
                foreach (var session in _clientsDict.Where(p => p.Value.Connected))
                {
                    var client = session.Value;

                    client.Send(bytes, 0, bytes.Length);

                    client.Close(CloseReason.ServerClosing);
                }

                _clientsDict.Clear();
            }
            catch (Exception e)
            {
                LoggerManager.LogInstance.Error(typeof(K12SessionFactory),e);
            }
        }

        #endregion

        public static bool ContainsSession(string kid)
        {
            if (string.IsNullOrWhiteSpace(kid))
                return false;
            lock (_lock)
                return _clientsDict.ContainsKey(kid);
        }

        public static void UpdateSessionHeartDate(string kid)
        {
            if (_clientsDict.ContainsKey(kid))
            {
                _clientsDict[kid].HeartBeatTime = DateTime.Now;
            }
        }
    }
}
