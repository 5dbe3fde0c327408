/*
 * Holds a URL, a page title and a browser name, all set once by the constructor, and joins them
 * into one display line; exceptions are logged rather than thrown.
 */
using System;

namespace velraren.SDK.Helper
{
    public class URL
    {
        private string url, title, browser;
        public URL(string url, string title, string browser)
        {
            try
            {
                this.url = url;
                this.title = title;
                this.browser = browser;
                
            }
            catch (Exception error)
            {
                Helper.WriteLogEntries(error, "GoogleChrome => URL");
                
            }
        }

        public string getData()
        {
            try
            {
                // The fields are joined in browser, title, url order, so B, T and U give "B - T -
                // U"; a null field is joined as empty text.
                return this.browser + " - " + this.title + " - " + this.url;
            }
            catch (Exception error)
            {
                Helper.WriteLogEntries(error, "GoogleChrome => getData");
                return string.Empty;
            }
        }
    }
}
