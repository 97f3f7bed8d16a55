/*
 * Holds one dialog line with a flag and one of three optional extras chosen by constructor: a
 * display time, an image path with explanation text, or a custom log name. Fields a constructor
 * does not set keep null or zero, and ToString prints only text and flag.
 */
using UnityEngine;

namespace Dravinix
{
    public class DialogText
    {
        public string text;
        public int flag;
        public float showTime;
        public string customLogName;
        public string imagePath;
        public string explain;

        public DialogText(string text, int flag, float time = 0)
        {
            this.text = text;
            this.flag = flag;
            this.showTime = time;
        }

        public DialogText(string text, int flag, string image, string des)
        {
            this.text = text;
            this.flag = flag;
            this.imagePath = image;
            this.explain = des;
        }

        public DialogText(string text, int flag, string subName)
        {
            this.text = text;
            this.flag = flag;
            this.customLogName = subName;
        }

        public override string ToString()
        {
            return $"[DialogText: text={text}, flag={flag}]";
        }
    }
}
