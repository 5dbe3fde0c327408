namespace PFNetFilterCS
{
    /// <summary>
    /// Keys of Filter.setParam. CFP_FILTER_SSL, CFP_FILTER_RAW and CFP_BLOCK_ICQ_FILE_TRANSFERS take
    /// a bool, the others a string.
    /// </summary>
    public enum ContentFilterParam
    {
        CFP_FILTER_SSL,
        CFP_FILTER_RAW,
        CFP_HTML_STOP_WORD,
        CFP_BLOCK_PAGE,
        CFP_SKIP_DOMAIN,
        CFP_BLOCK_ADDRESS,
        CFP_MAIL_PREFIX,
        CFP_BLOCK_ICQ_UIN,
        CFP_BLOCK_ICQ_STRING,
        CFP_BLOCK_ICQ_FILE_TRANSFERS
    }
}
