/*
 * Holds a width and height as doubles; the constructor copies both values and logs any exception
 * through the SDK helper.
 */
using System;

namespace dravoVik.Models
{
    public class AppDimension
    {
        public AppDimension(double _w,double _h)
        {
            try
            {
                Width = _w;
                Height = _h;
            }
            catch (Exception ex)
            {
                velraren.SDK.Helper.Helper.WriteLogEntries(ex, "AppDimension");
            }
        }
        public double Width { get; set; }
        public double Height { get; set; }
    }

}
