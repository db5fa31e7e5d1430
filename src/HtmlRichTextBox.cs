/*
 * Appends a small subset of HTML to the box as formatted runs of text. AddHTML scans the input for
 * tags and carries a current face, size, color and bold state. The text between two tags is
 * appended through AppendFormatted with the state in force before the second tag, and that tag
 * then changes the state. A font tag changes the state for the rest of the input, and its closing
 * tag does not bring back the earlier values. Bold is kept as a counter, so nested b tags stay
 * bold until every one of them is closed.
 */
using System;
using System.Drawing;
using System.Text.RegularExpressions;
using System.Net;
using System.Windows.Forms;

namespace Pelvotra.Manager
{
    /// <summary>
    /// RichTextBox that renders the simple HTML of the update check results: font (face, size,
    /// color), b, p and character entities. Other tags are dropped.
    /// </summary>
    public class HtmlRichTextBox : RichTextBox
    {
        /// <summary>
        /// End holds the slash of a closing tag, Name holds the word and Attributes holds the rest
        /// up to "&gt;". A "&lt;" that is not followed by a word character stays in the text.
        /// </summary>
        private static readonly Regex m_rgxTag = new Regex("<(?<End>/?)(?<Name>\\w+)(?<Attributes>[^>]*)>", RegexOptions.Compiled);
        /// <summary>
        /// Only double-quoted values match, so unquoted or single-quoted attributes are skipped.
        /// </summary>
        private static readonly Regex m_rgxAttribute = new Regex("(?<Name>\\w+)\\s*=\\s*\"(?<Value>[^\"]*)\"", RegexOptions.Compiled);
        /// <summary>
        /// Point sizes for HTML font sizes 1 to 7, looked up at index size - 1.
        /// </summary>
        private static readonly float[] m_afHtmlSizes = { 8f, 10f, 12f, 14f, 18f, 24f, 36f };

        /// <summary>
        /// Appends the HTML as formatted text at the end of the box.
        /// </summary>
        public void AddHTML(string sHtml)
        {
            // The state starts as the box's own font and color, so text before any font tag looks
            // like the rest of the box.
            string sFace = this.Font.FontFamily.Name;
            float fSize = this.Font.Size;
            Color clrText = this.ForeColor;
            int nBold = 0;
            int nPosition = 0;

            foreach (Match mTag in m_rgxTag.Matches(sHtml))
            {
                AppendFormatted(sHtml.Substring(nPosition, mTag.Index - nPosition), sFace, fSize, clrText, nBold > 0);
                nPosition = mTag.Index + mTag.Length;
                bool bEnd = mTag.Groups["End"].Value.Length > 0;
                switch (mTag.Groups["Name"].Value.ToLower())
                {
                    case "b":
                        // A stray </b> cannot push the counter below zero, so a later <b> still
                        // turns bold on.
                        nBold = bEnd ? Math.Max(0, nBold - 1) : nBold + 1;
                        break;
                    case "p":
                    case "br":
                        // Only an opening p or br starts a line, and only when the box is not
                        // empty and does not already end in one. For example, "<p>a<p>b" on an
                        // empty box gives "a\nb".
                        if (!bEnd && this.TextLength > 0 && !this.Text.EndsWith("\n"))
                            this.AppendText("\n");
                        break;
                    case "font":
                        if (bEnd) break;
                        foreach (Match mAttribute in m_rgxAttribute.Matches(mTag.Groups["Attributes"].Value))
                        {
                            string sValue = mAttribute.Groups["Value"].Value;
                            int nSize;
                            switch (mAttribute.Groups["Name"].Value.ToLower())
                            {
                                case "face":
                                    sFace = sValue;
                                    break;
                                case "size":
                                    // Sizes are clamped to 1..7, so "9" gives 36pt and "0" gives
                                    // 8pt; text that is not a number leaves the size as it was.
                                    if (int.TryParse(sValue, out nSize))
                                        fSize = m_afHtmlSizes[Math.Max(1, Math.Min(7, nSize)) - 1];
                                    break;
                                case "color":
                                    // A color that FromHtml rejects leaves the previous color in
                                    // force.
                                    try { clrText = ColorTranslator.FromHtml(sValue); }
                                    catch (Exception) { }
                                    break;
                            }
                        }
                        break;
                }
            }
            // Appends the text after the last tag, or the whole input when it has no tags.
            AppendFormatted(sHtml.Substring(nPosition), sFace, fSize, clrText, nBold > 0);
        }

        private void AppendFormatted(string sText, string sFace, float fSize, Color clrText, bool bBold)
        {
            if (sText.Length == 0) return;
            // A zero-length selection at the end makes the font and color below apply to the text
            // appended next.
            this.SelectionStart = this.TextLength;
            this.SelectionLength = 0;
            this.SelectionFont = new Font(sFace, fSize, bBold ? FontStyle.Bold : FontStyle.Regular);
            this.SelectionColor = clrText;
            // Entities are decoded only after the tag scan, so a decoded "&lt;" is shown as text
            // and never read as a tag; CRLF becomes a single "\n".
            this.AppendText(WebUtility.HtmlDecode(sText.Replace("\r\n", "\n")));
        }
    }
}
