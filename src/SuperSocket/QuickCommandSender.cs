/*
 * Broadcasts a Disconnect command with the given reason to every connected session. The
 * DisconnectModel is wrapped in PadBasicModel, serialized to JSON, framed under the MainCommand
 * key and passed to K12SessionFactory.SendAllMessage.
 */
using K12SmartLesson.Common.Helpers;
using K12SmartLessonForPad.ScreenDevice.Models;
using K12SmartLessonForPad.ScreenDevice.Models.Constants;
using K12SmartLessonForPad.ScreenDevice.SuperSocket.CommandModels;
using Newtonsoft.Json;

namespace K12SmartLessonForPad.ScreenDevice.SuperSocket
{
    public class QuickCommandSender
    {
        public static void SendDisconnectCommand(DisconnectModel.DisconnectType type) {

            var cmdJson = JsonConvert.SerializeObject(new PadBasicModel<DisconnectModel>(CommandNames.Disconnect, new DisconnectModel(type)));
            var bytes = cmdJson.MessageToBytes(CommandNames.MainCommand);
            K12SessionFactory.SendAllMessage(bytes);
        }
    }
}
