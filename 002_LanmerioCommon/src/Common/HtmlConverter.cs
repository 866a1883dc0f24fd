/*
 * Turns an HTML fragment into a full document with full-width, zero-margin styling, and returns
 * input that already contains a closing html tag unchanged.
 */
namespace Lanmerio.Common.Common
{
    public static class HtmlConverter
    {
        public static string WrapIntoHtml(string content)
        {
            // This is an exact, case-sensitive substring test, so content ending in </HTML> is
            // still wrapped; null content throws.
            if (!content.Contains("</html>"))
            {
                // Braces in the CSS are doubled because this is an interpolated string. Only
                // {content} is substituted, so <p>Hi</p> ends up inside the body.
                return $@"<html>
                        <head>
                            <style>
                                html, body {{
                                    word-break:break-word;
                                    width:100%;max-width:100%;
                                    height:100%;
                                    margin:0;
                                    padding:0;
                                    font-size:14px;
                                    font-family:'Roboto',sans-serif; }}
                                    img, table {{
                                    width:100% !important;
                                    max-width:100%; }}
                            </style>
                        </head>
                        <body>
                            {content}
                        </body>
                    </html>";
            }

            return content;
        }
    }
}
