using System;
using System.IO;
using K12SmartLessonForPad.ScreenDevice.Models;
using System.Xml;
using K12SmartLessonForPad.ScreenDevice.Models.Constants;

namespace K12SmartLessonForPad.ScreenDevice.Managers
{
    public class CustomerSettingManager
    {
        static string CustomerSettingFullname = null;
        static string mSettingClassName = string.Empty;
        /// <summary>
        /// Creates the Config folder once so the first save does not fail on a missing directory.
        /// </summary>
        static CustomerSettingManager()
        {
            CustomerSettingFullname = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Config", "CustomerSetting.xml");

            var settingDir = Path.GetDirectoryName(CustomerSettingFullname);
            if (!Directory.Exists(settingDir))
            {
                Directory.CreateDirectory(settingDir);
            }

        }


        /// <summary>
        /// 获取组号
        /// </summary>
        /// <returns></returns>
        public static int? GetGroupNumber()
        {
            int groupNo = 0;
            // An empty or non-numeric value gives null, so "no group yet" is null and never 0.
            if (int.TryParse(ReadNode("Group", "Number"), out groupNo))
            {
                return groupNo;
            }
            return null;
        }

        /// <summary>
        /// 保存组号到配置文件
        /// </summary>
        /// <param name="groupNo"></param>
        public static void SetGroupNumber(int groupNo)
        {
            WriteNode("Group", "Number", groupNo.ToString());
            // These are updated even when the save fails, because WriteNode logs the error and
            // returns.
            CacheData.GroupNumber = groupNo;
            // Group 3 gives the label "第3组". It stays empty until a group is set, since reading
            // the group does not fill it.
            mSettingClassName = string.Format("第{0}组", groupNo);
        }

        /// <summary>
        /// 保存选择的网络类型id
        /// </summary>
        /// <param name="id"></param>
        public static void SetSelectedNetworkInterfaceInfoId(string id)
        {
            WriteNode("SelectedNetworkInterfaceInfoId", "ID", id);
        }

        /// <summary>
        /// 取得选择的网络类型id
        /// </summary>
        /// <returns></returns>
        public static string GetSelectedNetworkInterfaceInfoId()
        {
            var id = ReadNode("SelectedNetworkInterfaceInfoId", "ID");
            // A blank or whitespace-only id counts as not chosen.
            if (string.IsNullOrWhiteSpace(id))
            {
                return null;
            }
            return id;
        }


        /// <summary>
        /// 写配置
        /// </summary>
        /// <param name="key"></param>
        /// <param name="attribute"></param>
        /// <param name="value"></param>
        public static void WriteNode(string key, string attribute, string value)
        {
            try
            {
                var xmlDoc = new XmlDocument();
                // No external resources are resolved while loading.
                xmlDoc.XmlResolver = null;
                XmlElement element = null;

                // With no file yet, an empty <config> root is saved first, so the Load below
                // always has a document to read.
                if (!File.Exists(CustomerSettingFullname))
                {
                    var rootElement = xmlDoc.CreateElement("config");
                    xmlDoc.AppendChild(rootElement);
                    xmlDoc.Save(CustomerSettingFullname);
                }

                xmlDoc.Load(CustomerSettingFullname);
                var root = xmlDoc.DocumentElement;
                // The key is used as an XPath under the root, so only the first matching element
                // is changed and an existing value is overwritten.
                element = root.SelectSingleNode(key) as XmlElement;
                if (element != null)
                {
                    element.SetAttribute(attribute, value);
                }
                else
                {
                    XmlElement xeNew = xmlDoc.CreateElement(key);
                    xeNew.SetAttribute(attribute, value);
                    root.AppendChild(xeNew);
                }

                xmlDoc.Save(CustomerSettingFullname);
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
                LoggerManager.LogInstance.Error("写配置异常Key:" + key + ",value:" + value, e);
            }
        }

        /// <summary>
        /// 读取配置
        /// </summary>
        /// <param name="key"></param>
        /// <param name="attribute"></param>
        /// <returns></returns>
        public static string ReadNode(string key, string attribute)
        {
            try
            {
                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.XmlResolver = null;
                xmlDoc.Load(CustomerSettingFullname);
                // Before any setting is saved the file is missing, so Load throws and this returns
                // an empty string, as does a missing element or attribute.
                XmlElement element = (XmlElement)xmlDoc.DocumentElement.SelectSingleNode(key);
                if (element == null)
                {
                    return string.Empty;
                }

                var containAttribute = ContainAttribute(element, attribute);
                if (containAttribute)
                {
                    return element.GetAttribute(attribute);
                }
                return string.Empty;
            }
            catch (Exception e)
            {
                LoggerManager.LogInstance.Error("读配置异常Key:" + key, e);
                Console.WriteLine(e.Message);
                return string.Empty;
            }
        }

        private static bool ContainAttribute(XmlElement element, string attribute)
        {
            foreach (var item in element.Attributes)
            {
                if (((XmlAttribute)item).Name == attribute)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
