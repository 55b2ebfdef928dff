/*
 * Pairs a student's Kid with a display name. Both are set at construction and can be changed
 * later.
 */
namespace K12SmartLessonForPad.ScreenDevice.Models
{
    public class Student
    {
        public Student(string kid, string name)
        {
            this.Kid = kid;
            this.Name = name;
        }

        public string Kid { set; get; }

        public string Name { set; get; }


    }
}
