using System;
using System.Net.Http;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;

namespace TorriTra.MoneyBaby
{
    /// <summary>
    /// HTTP and HTML helpers shared by the gateways
    /// </summary>
    public static class Utilities
    {
        private static readonly HttpClient _Client = new HttpClient();

        /// <summary>
        /// Posts a form-encoded body to the url and returns the reply's text. A failure throws.
        /// </summary>
        /// <param name="url"></param>
        /// <param name="body">form fields, already URL-encoded</param>
        /// <returns></returns>
        public static string SendRequestByPost( string url, string body )
        {
            StringContent content = new StringContent( body, Encoding.UTF8, "application/x-www-form-urlencoded" );

            using ( HttpResponseMessage response = _Client.PostAsync( url, content ).GetAwaiter().GetResult() )
            {
                response.EnsureSuccessStatusCode();
                return response.Content.ReadAsStringAsync().GetAwaiter().GetResult();
            }
        }

        /// <summary>
        /// Returns the value of the input tag with the given name, string.Empty when there is none
        /// </summary>
        /// <param name="html"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        public static string GetInputTagValueFromtHtmlString( string html, string name )
        {
            foreach ( Match tag in Regex.Matches( html, @"<input\b[^>]*>", RegexOptions.IgnoreCase ) )
            {
                if ( GetAttributeValue( tag.Value, "name" ) == name )
                {
                    return HttpUtility.HtmlDecode( GetAttributeValue( tag.Value, "value" ) );
                }
            }

            return string.Empty;
        }

        private static string GetAttributeValue( string tag, string attribute )
        {
            // The value may be double-quoted, single-quoted or bare.
            Match match = Regex.Match( tag, @"\s" + attribute + @"\s*=\s*(?:""([^""]*)""|'([^']*)'|([^\s>]+))", RegexOptions.IgnoreCase );

            return match.Groups[1].Value + match.Groups[2].Value + match.Groups[3].Value;
        }
    }
}
