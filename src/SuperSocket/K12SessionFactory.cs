/*
 * Keeps the registry of logged-in pad sessions, keyed by Kid, and does all sending to them. One
 * lock guards the dictionary. Sends and broadcasts loop over a copy taken under that lock, so
 * closing or sending never changes the table in the middle of a loop. When a second login arrives
 * with the same Kid, the older session gets a RepeatLogin disconnect and is replaced. A background
 * loop pushes HeartBeat commands every 5 seconds, while MonitorHeartBeatTime closes sessions whose
 * HeartBeatTime is more than 36 seconds old.
 */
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
        /// <summary>
        /// Returns a new list on every read, so callers can iterate it while the registry changes.
        /// </summary>
        public static List<K12SocketSession> Sessions {
            get { lock (_lock) return _clientsDict.Values.ToList(); }
        }


        /// <summary>
        /// Guards every read and write of _clientsDict. UpdateClient depends on its caller already
        /// holding it.
        /// </summary>
        static object _lock = new object();

        static Dictionary<string, K12SocketSession> _clientsDict = new Dictionary<string, K12SocketSession>();

        /// <summary>
        /// A blank or whitespace Kid is ignored. If the Kid is already present, the new session
        /// takes over through UpdateClient, still inside the lock, so no other thread can see the
        /// swap half done.
        /// </summary>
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

        /// <summary>
        /// Removes the entry only when the stored session is this exact instance. Example: a pad
        /// logs in as S1, logs in again as S2 (S2 replaces S1), then S1's late removal arrives; the
        /// check fails and S2 stays registered.
        /// </summary>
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

        /// <summary>
        /// Must run with _lock held; AddClient calls it inside the lock. Re-adding the same session
        /// does nothing. Otherwise the old session is sent RepeatLogin, closed with ServerClosing,
        /// logged with both addresses, and then replaced.
        /// </summary>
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

                var cmdJson = JsonConvert.SerializeObject(new PadBasicModel<DisconnectModel>(CommandNames.Disconnect, new DisconnectModel(DisconnectModel.DisconnectType.RepeatLogin)));

                var bytes = cmdJson.MessageToBytes(CommandNames.MainCommand);
                preSession.TrySend(bytes, 0, bytes.Length);

                preSession.Close(CloseReason.ServerClosing);


                LoggerManager.LogInstance.Info($"相同Kid登陆:{preSession.Kid}。OldIP:{preSession.RemoteEndPoint.Address.ToString()},NewIP{client.RemoteEndPoint.Address.ToString()}");
                _clientsDict[kid] = client;
            }
        }

        /// <summary>
        /// The lookup happens under the lock but the send happens outside it, so a slow socket does
        /// not hold up the registry. Nothing is sent if the Kid is unknown or its session is
        /// disconnected.
        /// </summary>
        public static void SendMessage(string kid, byte[] message)
        {
            if (string.IsNullOrWhiteSpace(kid))
                return;
            K12SocketSession session;
            lock (_lock)
                _clientsDict.TryGetValue(kid, out session);
            if (session != null)
            {
                if (session.Connected)
                {
                    session.Send(message, 0, message.Length);
                }
            }
        }

        /// <summary>
        /// 在锁内取会话表的副本，遍历副本时发送或关闭会话不会改动正在遍历的表
        /// </summary>
        static List<KeyValuePair<string, K12SocketSession>> Snapshot()
        {
            lock (_lock)
                return _clientsDict.ToList();
        }


        /// <summary>
        /// Sends to every connected session except the one registered under kid. If kid is not
        /// registered, every connected session receives the message.
        /// </summary>
        public static void SendMessageWithoutKid(string kid, byte[] message)
        {
            foreach (var pair in Snapshot())
            {
                if (pair.Key != kid)
                {
                    if (pair.Value.Connected)
                        pair.Value.Send(message, 0, message.Length);
                }
            }
        }

        /// <summary>
        /// Broadcasts to every connected session in the snapshot. Disconnected sessions are skipped
        /// but stay registered.
        /// </summary>
        public static void SendAllMessage(byte[] message)
        {
            foreach (var pair in Snapshot().Select(p => new
            {
                p.Key,
                p.Value
            }))
            {
                if (pair.Value.Connected)
                    pair.Value.Send(message, 0, message.Length);
            }
        }

        /// <summary>
        /// Each call closes connected sessions whose last HeartBeatTime is more than 36 seconds
        /// old, then unregisters them. Example: a last heartbeat at 10:00:00 gives a deadline of
        /// 10:00:36, so a check at 10:00:37 closes the session with TimeOut. Disconnected sessions
        /// are skipped here. Errors are logged, not thrown.
        /// </summary>
        public static void MonitorHeartBeatTime()
        {
            try
            {
                var needRemoveKeyList = new List<KeyValuePair<string, K12SocketSession>>();
                var clients = Snapshot();

                if (clients.Count == 0)
                    return;

                for (int i = 0; i < clients.Count; i++)
                {
                    if (clients[i].Value.Connected)
                    {
                        DateTime now = DateTime.Now;

                        var nextTime = clients[i].Value.HeartBeatTime.AddSeconds(36);

                        if (now.CompareTo(nextTime) > 0)
                        {
                            Console.WriteLine("执行超时：{0} vs {1}", DateTime.Now, clients[i].Value.HeartBeatTime);

                            clients[i].Value.Close(CloseReason.TimeOut);
                            needRemoveKeyList.Add(clients[i]);
                        }
                    }
                }

                // Removal goes through RemoveClient, so a session that has meanwhile been replaced
                // under the same Kid is not dropped.
                if (needRemoveKeyList.Count > 0)
                {
                    foreach (var pair in needRemoveKeyList)
                    {
                        RemoveClient(pair.Key, pair.Value);
                    }
                }
            }
            catch (Exception e)
            {
                LoggerManager.LogInstance.Error(e);
            }
        }

        /// <summary>
        /// Stops a second StartSendHeartBeat call from starting another loop while one is running.
        /// </summary>
        static bool isHeartBeatSending = false;
        public static void StartSendHeartBeat()
        {
            if (isHeartBeatSending)
                return;
            isHeartBeatSending = true;

            // Every 5 seconds the loop serializes an empty HeartBeat command and sends it to each
            // connected session. Exceptions within a round are swallowed so the loop keeps going.
            Task.Factory.StartNew(() =>
            {
                while (isHeartBeatSending)
                {
                    try
                    {
                        var cmdJson = JsonConvert.SerializeObject(new PadBasicModel<EmptyPlatformModel>(CommandNames.HeartBeat, new EmptyPlatformModel()));

                        var bytes = cmdJson.MessageToBytes(CommandNames.MainCommand);
                        foreach (var session in Snapshot().Where(p => p.Value.Connected))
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

        /// <summary>
        /// Clears the flag. The running loop exits at its next check, after its current sleep of up
        /// to 5 seconds.
        /// </summary>
        public static void StopSendHeartBeat()
        {
            isHeartBeatSending = false;
        }

        #region 服务端关闭

        /// <summary>
        /// Sends each connected session a ServerClosed disconnect and closes it, then empties the
        /// registry under the lock. Errors are logged.
        /// </summary>
        public static void ServerClosed()
        {
            try
            {
                //广播服务端断开连接
                var cmdJson = JsonConvert.SerializeObject(new PadBasicModel<DisconnectModel>(CommandNames.Disconnect, new DisconnectModel(DisconnectModel.DisconnectType.ServerClosed)));

                var bytes = cmdJson.MessageToBytes(CommandNames.MainCommand);
                foreach (var session in Snapshot().Where(p => p.Value.Connected))
                {
                    var client = session.Value;

                    client.Send(bytes, 0, bytes.Length);

                    client.Close(CloseReason.ServerClosing);
                }

                lock (_lock)
                    _clientsDict.Clear();
            }
            catch (Exception e)
            {
                LoggerManager.LogInstance.Error(typeof(K12SessionFactory),e);
            }
        }

        #endregion

        /// <summary>
        /// A blank or whitespace Kid gives false.
        /// </summary>
        public static bool ContainsSession(string kid)
        {
            if (string.IsNullOrWhiteSpace(kid))
                return false;
            lock (_lock)
                return _clientsDict.ContainsKey(kid);
        }

        /// <summary>
        /// Sets HeartBeatTime to now for the registered session. An unknown Kid changes nothing.
        /// </summary>
        public static void UpdateSessionHeartDate(string kid)
        {
            lock (_lock)
            {
                if (_clientsDict.ContainsKey(kid))
                {
                    _clientsDict[kid].HeartBeatTime = DateTime.Now;
                }
            }
        }
    }
}
