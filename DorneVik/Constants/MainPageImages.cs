/*
 * Holds a static list of three packaged image file names, which the static constructor fills once
 * before the class is first used.
 */
using System.Collections.Generic;

namespace DorneVik.Constants
{
    public static class MainPageImages
    {
        public static List<string> Images;
        static MainPageImages()
        {
            Images = new List<string>();
            Images.Add("shell_1screenimg.jpg");
            Images.Add("shell_2screenimg.jpg");
            Images.Add("shell_3screenimg.jpg");
        }
    }
}
