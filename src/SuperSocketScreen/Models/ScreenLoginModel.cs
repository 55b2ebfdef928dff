/*
 * Login payload for the screen side. The constructor stores the guid string as Kid along with the
 * name, and starts Type as "P".
 */
using System;

namespace K12SmartLessonForPad.ScreenDevice.SuperSocketScreen.Models
{
    public class ScreenLoginModel
    {
        public ScreenLoginModel(string guid,string name)
        {
            this.Kid = guid;
            this.Name = name;
            this.Type = "P";
        }

        public string Name { set; get; }

        public string Kid { set; get; }

        public string Type { set; get; }

    }
}
