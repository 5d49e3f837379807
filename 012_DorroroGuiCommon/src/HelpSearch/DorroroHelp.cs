/*
 * Wraps a help directory. `RemoveReadOnlyFlags` clears the read-only attribute on its top-level
 * .html files so they can be overwritten. `LoadHtmlDocuments` parses those same files into a fresh
 * list that replaces the previous one. Subdirectories are not looked at, and until loading the
 * list is empty.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Dorroro.Common.Extensions;
namespace Dorroro.Gui.Common.HelpSearch
{
	public class DorroroHelp
	{
		public DirectoryInfo Directory { get; }

		public IEnumerable<DorroroHtmlDocument> HelpHtmlDocuments { get; private set; }

		public DorroroHelp(DirectoryInfo sourceDir)
		{
			HelpHtmlDocuments = new List<DorroroHtmlDocument>();
			Directory = sourceDir ?? throw new ArgumentNullException("sourceDir");
		}

		public void RemoveReadOnlyFlags()
		{
			(from f in Directory.EnumerateFiles("*.html", SearchOption.TopDirectoryOnly)
			where f.Attributes.HasFlag(FileAttributes.ReadOnly)
			select f).DoToEach(delegate(FileInfo f)
			{
				f.Attributes &= ~FileAttributes.ReadOnly;
			});
		}

		public void LoadHtmlDocuments()
		{
			HelpHtmlDocuments = (from @file in Directory.EnumerateFiles("*.html", SearchOption.TopDirectoryOnly)
			select new DorroroHtmlDocument(@file)).ToList();
		}
	}
}
