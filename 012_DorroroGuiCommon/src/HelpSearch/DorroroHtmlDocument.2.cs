namespace Dorroro.Gui.Common.HelpSearch
{
    using System;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using Extensions;
    using HtmlAgilityPack;
    using Dorroro.Common.Extensions;

    public class DorroroHtmlDocument
    {
        private readonly FileInfo htmlFileInfo;

        /// <summary>
        /// Initializes a new instance of the <see cref="DorroroHtmlDocument"/> class. 
        /// </summary>
        /// <param name="htmlFileInfo"></param>
        public DorroroHtmlDocument(FileInfo htmlFileInfo)
        {
            // The file is loaded and its header read here, so a missing or unparsable file fails
            // at construction.
            this.htmlFileInfo = htmlFileInfo;

            this.HtmlDocument = new HtmlDocument();
            this.HtmlDocument.Load(this.Path);
            this.SetHeader();
        }

        /// <summary>
        /// Getter for html document. 
        /// </summary>
        public HtmlDocument HtmlDocument { get; private set; }

        /// <summary>
        /// Getter for a number in header. 
        /// </summary>
        public float HeaderNumber { get; private set; }

        /// <summary>
        /// Getter for header. 
        /// </summary>
        public string Header { get; private set; }

        /// <summary>
        /// Getter for full path to the file. 
        /// </summary>
        public string Path
        {
            get
            {
                return this.htmlFileInfo.FullName;
            }
        }

        /// <summary>
        /// Adds link to css file to the html head. 
        /// </summary>
        /// <param name="cssLink"></param>
        public void AddCssLink(string cssLink)
        {
            // Each call appends another link, so calling twice adds the stylesheet twice.
            this.HtmlDocument.GetNodes("head").
                DoToEach(node => { node.InnerHtml = node.InnerHtml + "<link rel='stylesheet' type='text/css' href='" + cssLink + "'>"; });
        }

        /// <summary>
        /// Removes horizontal scrollbar from help file.
        /// </summary>
        public void HideScrollbars()
        {
            // This is a plain text replace on the serialized markup. Only a body tag written with
            // attributes ("<body ") gets the style; a bare "<body>" is left unchanged.
            this.HtmlDocument.GetNodes("html").
                DoToEach(node => { node.InnerHtml = node.InnerHtml.Replace("<body ", "<body style=\"overflow: hidden\" "); });
        }

        /// <summary>
        /// Saves changed html.
        /// </summary>
        public void Save()
        {
            this.HtmlDocument.Save(this.Path);
        }

        /// <summary>
        /// The header comes from the first h3 if its text splits into at least two lines; otherwise
        /// the first h2 is tried. If there is no h2, a one-line h3 is still used. The last line
        /// becomes Header and the first line HeaderNumber. For example, "3.2\r\nSettings" gives
        /// "Settings" and 3.2. A first line that is not a number leaves HeaderNumber at 0.
        /// </summary>
        private void SetHeader()
        {
            this.Header = string.Empty;
            var headerText = new string[0];
            var header = this.HtmlDocument.GetNodes("h3").FirstOrDefault();
            if (header != null)
            {
                headerText = header.InnerText.Trim().Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
            }
            if (headerText.Length < 2)
            {
                header = this.HtmlDocument.GetNodes("h2").FirstOrDefault();
                if (header != null)
                {
                    headerText = header.InnerText.Trim().Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
                }
            }
            if (headerText.Any())
            {
                this.Header = headerText.Last().Trim();
                float num;
                if (float.TryParse(headerText.First(), NumberStyles.Any, CultureInfo.InvariantCulture, out num))
                    this.HeaderNumber = num;
            }
        }
    }
}
