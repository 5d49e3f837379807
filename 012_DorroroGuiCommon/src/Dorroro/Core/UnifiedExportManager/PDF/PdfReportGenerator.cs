namespace Dorroro.Core.UnifiedExportManager.PDF {
	using System;
	using System.Collections.Generic;
	using System.Drawing;
	using System.IO;
	using System.Linq;
	using System.Threading;
	using MigraDocCore.DocumentObjectModel;
	using MigraDocCore.DocumentObjectModel.Shapes;
	using MigraDocCore.DocumentObjectModel.Tables;
	using MigraDocCore.Rendering;
	using PdfSharpCore.Drawing;
	using PdfSharpCore.Pdf;
	using PdfSharpCore.Utils;
	using MigraDocCore.DocumentObjectModel.MigraDoc.DocumentObjectModel.Shapes;
    using Dorroro.Common.ExportManager;
    using Dorroro.Domain;
    using Velteza.Common.Extensions;
    using Velteza.Common.Interfaces;
    using Dorroro.Gui.Common.Properties;
    using Velteza.Common;
	using Color = MigraDocCore.DocumentObjectModel.Color;
	using Image = MigraDocCore.DocumentObjectModel.Shapes.Image;

	public static class PdfReportGenerator
	{
		#region Definitions

		public static readonly Color TextColort = new Color(51, 50, 51);
		public static readonly Color FooterColor = new Color(135, 155, 169);
		public static readonly Color TitleColor = new Color( 14, 100, 135);
		public static readonly Color Heading1Color = new Color(14, 100, 135);
		public static readonly Color Heading2Color = new Color(14, 100, 135);
		public static readonly Color TableColor = new Color(135, 155, 169);
		
		/// <summary>
		/// Minimum widths in cm of the device list columns, keyed by column id. Ids missing here
		/// are never exported. Each value must stay at or below 21.1 cm for CreateListOfDevices2 to
		/// end.
		/// </summary>
		private static readonly Dictionary<string, double> ColumnMinWidth = new Dictionary<string, double> {
			{ "Name", 5d },
			{ "DnsName", 5d },
			{ "DeviceType", 5d },
			{ "IpAddress", 3.5d },
			{ "SubnetMask", 3.5d },
			{ "DeviceId", 2.5d },
			{ "MacAddress", 3.5d },
			{ "DeviceRole", 2.5d },
			{ "GateWay", 3.5d },
			{ "VendorId", 2.5d },
			{ "VendorName", 4d },
			{ "OrderNumber", 4d },
			{ "SwRevision", 3.5d },
			{ "HwRevision", 3.5d },
			{ "SerialNumber", 4d },
			{ "PlantDesignation", 4d },
			{ "LocationDesignation", 4d },
			{ "InstallationDate", 4d },
			{ "ErrorFrames", 3.5d },
			{ "Status", 2}, 
			{ "Comment", 5d }
		};

		#endregion Definitions

		#region Public properties

		public static double BottomMargin = 3.0;

		/// <summary>
		/// Gets or sets the top margin.
		/// </summary>
		/// <value>The top margin.</value>
		public static double TopMargin = 3.5;

		/// <summary>
		/// Gets or sets the left margin.
		/// </summary>
		/// <value>The left margin.</value>
		public static double LeftMargin = 1.5;

		public const string NormalStyle = "Normal";

		public const string TitleStyle = "Title";

		public const string Heading1Style = "Heading1";

		public const string Heading2Style = "Heading2";

		public const string Heading3Style = "Heading3";

		public const string TableOfContentStyle = "TOC";

		private const string SiemensSansFont = "Siemens Sans Global";

		private const string SiemensLogoFont = "Siemens Logo";

		#endregion Public properties

		#region Private methods

		private static void CreateComponentDetails(Document document, IEnumerable<IDevice> devices)
		{
			Section section2 = document.AddSection();
			section2.PageSetup.TopMargin = Unit.FromCentimeter(TopMargin);
			section2.PageSetup.Orientation = Orientation.Landscape;
			section2.PageSetup.LeftMargin = "1.5cm";
			AddHeading1(section2, "Component Details");
			Table section2Table = section2.AddTable();
			section2Table.Format.Font.Size = 10;
			Column column = section2Table.Columns.AddColumn();
			column.Width = "1cm";
			column.Format.Alignment = ParagraphAlignment.Center;
			Column column2 = section2Table.Columns.AddColumn();
			column2.Width = "5.1cm";
			column2.Format.Alignment = ParagraphAlignment.Left;
			Column column3 = section2Table.Columns.AddColumn();
			column3.Width = "4cm";
			column3.Format.Alignment = ParagraphAlignment.Left;
			Column column4 = section2Table.Columns.AddColumn();
			column4.Width = "3.5cm";
			column4.Format.Alignment = ParagraphAlignment.Left;
			Column column5 = section2Table.Columns.AddColumn();
			column5.Width = "3.5cm";
			column5.Format.Alignment = ParagraphAlignment.Left;
			Column column6 = section2Table.Columns.AddColumn();
			column6.Width = "5cm";
			column6.Format.Alignment = ParagraphAlignment.Left;
			Column column7 = section2Table.Columns.AddColumn();
			column7.Width = "5cm";
			column7.Format.Alignment = ParagraphAlignment.Left;
			Row row = section2Table.AddRow();
			row.Cells[0].AddParagraph("#");
			row.Cells[1].AddParagraph("Device");
			row.Cells[2].AddParagraph("Component");
			row.Cells[3].AddParagraph("Order Number");
			row.Cells[4].AddParagraph("Serial Number");
			row.Cells[5].AddParagraph("SW version");
			row.Cells[6].AddParagraph("HW version");
			foreach (var iDevice in devices)
			{
				bool firstLoop = true;
				// Devices without components get no row. Only the first component row of a device
				// carries the number and the station name.
				if (iDevice.Components!=null && iDevice.Components.Count>0)
				{
					int i = 1;
					foreach (var component in iDevice.Components)
					{
						row = section2Table.AddRow();
						
						if (firstLoop)
						{
							row.Cells[0].AddParagraph((i++).ToString());
							row.Cells[1].AddParagraph(iDevice.NameOfStation.WrapText(document.Styles[NormalStyle], 5));
							firstLoop = false;
						}
						row.Cells[2].AddParagraph(component.Name.WrapText(document.Styles[NormalStyle], 4));
						row.Cells[3].AddParagraph(component.OrderNumber.WrapText(document.Styles[NormalStyle], 3.5));
						row.Cells[4].AddParagraph(component.SerialNumber.WrapText(document.Styles[NormalStyle], 3.5));
						row.Cells[5].AddParagraph(component.FirmwareVersion.WrapText(document.Styles[NormalStyle], 5));
						row.Cells[6].AddParagraph(component.HardwareVersion.WrapText(document.Styles[NormalStyle], 5));
					}
				}
			}
			StyleTable(section2Table);
		}

		private static void CreateCoverPage(Document document, ExportSettings settings)
		{
			Section section = document.AddSection();
			section.PageSetup.Orientation = Orientation.Landscape;
			section.PageSetup.LeftMargin = "1.5cm";
			var paragraph = section.AddParagraph();
			paragraph.AddFormattedText(Resources.Msg_DorroroCore_PdfReportGenerator_CoverPage_NetworkReport, TitleStyle);
			paragraph.Format.Font.Bold = true;
			paragraph.Format.SpaceBefore = "3.2cm";
			paragraph.Format.SpaceAfter = "0.5cm";

			var paragraph2 = section.AddParagraph(Resources.Msg_DorroroCore_PdfReportGenerator_CoverPage_Dorroro);
			paragraph2.Format.Font.Size = 15;
			paragraph2.Format.Font.Bold = true;
			paragraph2.Format.SpaceAfter = Unit.FromCentimeter(0.1);

			var paragraph2_2 = section.AddParagraph(Resources.Msg_DorroroCore_PdfReportGenerator_CoverPage_DorroroDescr);
			paragraph2_2.Format.Font.Size = 15;
			paragraph2_2.Format.Font.Bold = true;
			paragraph2_2.Format.SpaceAfter = Unit.FromCentimeter(0.1);

			var version = ApplicationInfo.Version.GetLegacyAboutDialogVersion();
			var paragraph3 = section.AddParagraph(version);
			paragraph3.Format.Font.Size = 10;
			paragraph3.Format.SpaceAfter = Unit.FromCentimeter(2.5);
			Table section1Table = section.AddTable();
			section1Table.LeftPadding = 0;
			section1Table.RightPadding = 0;
			Column column = section1Table.AddColumn();
			column.Width = Unit.FromCentimeter(5);
			column.Format.Alignment = ParagraphAlignment.Left;
			Column column2 = section1Table.AddColumn();
			column2.Width = Unit.FromCentimeter(22);
			column2.Format.Alignment = ParagraphAlignment.Left;
			section1Table.Borders.Top.Visible = false;
			section1Table.Borders.Bottom.Visible = false;
			section1Table.Borders.Left.Visible = false;
			section1Table.Borders.Right.Visible = false;
			Row row = section1Table.AddRow();
			row.Cells[0].AddParagraph(Resources.Msg_DorroroCore_PdfReportGenerator_CoverPage_Project);
			// An online topology has no project name, so a fixed text is shown instead.
			if (settings.Topology.IsOnline)
			{
				row.Cells[1].AddParagraph(Resources.Msg_DorroroCore_PdfReportGenerator_CoverPage_OnlineTopology);
			}
			else
			{
				row.Cells[1].AddParagraph(settings.Topology.Name.WrapText(document.Styles[NormalStyle], 20));
			}
			row = section1Table.AddRow();
			row.Cells[0].AddParagraph(Resources.Msg_DorroroCore_PdfReportGenerator_CoverPage_GeneratedOn);
			// Short date pattern of the UI culture.
			row.Cells[1].AddParagraph(DateTime.Now.ToString("d", Thread.CurrentThread.CurrentUICulture));
			// An empty row whose bottom border draws a rule, and the row after it adds space
			// before the comments.
			row = section1Table.AddRow();
			row.Borders.Bottom.Visible = true;
			row.Borders.Bottom.Width = 1;
			row.Borders.Bottom.Color = TableColor;
			section1Table.AddRow();
			row = section1Table.AddRow();
			row.Cells[0].AddParagraph(Resources.Msg_DorroroCore_PdfReportGenerator_CoverPage_Comments);
			row.Cells[1].AddParagraph(settings.Comment.WrapText(document.Styles[NormalStyle], 20));

			CreateCoverPageFooter(section);
		}

		private static void CreateCoverPageFooter(Section section)
		{
			if (section == null)
			{
				return;
			}

			Paragraph footerParagraph2 = section.Footers.Primary.AddParagraph();
			section.Footers.Primary.Format.LeftIndent = "0cm";
			footerParagraph2.AddFormattedText(Resources.Msg_DorroroCore_PdfReportGenerator_Copyright);
			footerParagraph2.Format.Font.Size = 8;
			footerParagraph2.Format.Font.Color = FooterColor;
			footerParagraph2.Format.Alignment = ParagraphAlignment.Left;
		}

		/// <param name="settings">Settings of exporter.</param>
		public static string GenerateReport(string path, ExportSettings settings)
		{
			Document document = new Document();
			Section section = new Section();
			PdfDocumentRenderer printer = new PdfDocumentRenderer(true) {
				Document = document
			};
			// Font files are registered before any measuring or rendering, since WrapText measures
			// with the Normal style font.
			LoadFonts();
			ImageSource.ImageSourceImpl = ImageSource.ImageSourceImpl ?? new ImageSharpImageSource<SixLabors.ImageSharp.PixelFormats.Rgba32>();
			SetStyles(document);
			CreateCoverPage(document, settings);
			// The contents section is added second so it follows the cover page, but it is filled
			// only by UpdateTableOfContent, once every heading exists.
			CreateTableOfContent(document, section);
			// Devices whose DeviceID equals int.MaxValue - 1 are left out of every table.
			var knownDevices = settings.Topology.DeviceCollection.Where(d=>d.DeviceID != int.MaxValue - 1).ToList();
			CreateListOfDevices2(document, knownDevices, settings.DeviceListColumnStates.ToList());
			if (settings.ExportAdditionalDetails)
			{
				CreatePortDetails(document, knownDevices);
				if (settings.ExportModuleDetails)
				{
					CreateModuleDetails(document, knownDevices);
				}
				if (settings.ExportComponentDetails)
				{
					CreateComponentDetails(document, knownDevices);
				}
			}
			CreateTopologyImage(document, settings.PathToTopologyPicture);
			// Must run after the last headed section, because it numbers each heading and builds
			// the contents entries from them. The map pages added next carry no headings.
			UpdateTableOfContent(document, section, true);
			int lastPages = 0;
			TopologyMapSettings topologyMapSettings = null;
			topologyMapSettings = CreateTopologyMap(document, settings.PathToTopologyPicture);
			lastPages = topologyMapSettings.NumberOfPages;
			// Rendering lays out the pages. The header band and the map arrows are then drawn
			// straight onto the rendered PDF pages, so both calls must follow it.
			printer.RenderDocument();

			// lastPages is the map page count, so map pages get no header band.
			CreateHeaders(printer, lastPages);
			CreateTopologyMapNavigation(printer, topologyMapSettings);
            
			// The message of any exception while saving is returned to the caller, and success
			// returns an empty string.
			try
			{
				printer.PdfDocument.Save(path);
			}
            catch (IOException ex)
			{
				return ex.Message;
			}
			catch (Exception ex)
			{
				return ex.Message;
			}
			return string.Empty;
		}

		/// <summary>
		/// Creates the headers.
		/// </summary>
		/// <param name="pdfRenderer">     The pdf renderer.</param>
		/// <param name="skipLastPages">   The skip last pages.</param>
		private static void CreateHeaders(PdfDocumentRenderer pdfRenderer, int skipLastPages)
		{
			// Draws the header band on every page, cover and contents included, except the
			// trailing skipLastPages map pages.
			for (int pageCounter = 0; pageCounter < pdfRenderer.PdfDocument.PageCount - skipLastPages; pageCounter++)
			{
				XGraphics xGraphics = XGraphics.FromPdfPage(pdfRenderer.PdfDocument.Pages[pageCounter]);
				xGraphics.MUH = PdfFontEncoding.Unicode;
				// Points on the landscape page. The band starts at 43 pt, about 1.5 cm, in line
				// with LeftMargin. It ends at 75.5 pt, about 2.7 cm, which is above the 3.5 cm
				// TopMargin of the content sections.
				XRect xRect = new XRect(43, 26.5, 764, 49);
				xGraphics.DrawRectangle(
					new XPen(XColors.Transparent, 0),
					new XLinearGradientBrush(xRect, XColors.Transparent, new XColor() {
						R = 154,
						G = 175,
						B = 190,
						ColorSpace = XColorSpace.Rgb
					}, XLinearGradientMode.Horizontal),
					xRect);
				XPdfFontOptions xPdfFontOptions = new XPdfFontOptions(PdfFontEncoding.Unicode);
				xGraphics.DrawString(
					"s",
					new XFont(SiemensLogoFont, 21.5, XFontStyle.Regular, xPdfFontOptions),
					new XSolidBrush(new XColor() {
						R = 91,
						G = 124,
						B = 141,
						ColorSpace = XColorSpace.Rgb
					}),
					43, 59);
				xGraphics.DrawString(
					Resources.Msg_DorroroCore_PdfReportGenerator_DORRORO,
					new XFont(SiemensSansFont, 20.5, XFontStyle.Regular, xPdfFontOptions),
					XBrushes.White,
					653, 58);
			}
		}

		/// <param name="section">The section.</param>
		private static void AddHeading1(Section section, string title)
		{
			if (section == null)
			{
				return;
			}

			Paragraph paragraph = section.AddParagraph();
			paragraph.Style = Heading1Style;
			paragraph.AddFormattedText(title);
			paragraph.AddBookmark(string.Empty);
		}

		/// <param name="section">The section.</param>
		private static void AddHeading2(Section section, string title)
		{
			if (section == null)
			{
				return;
			}

			Paragraph paragraph = section.AddParagraph();
			paragraph.Style = Heading2Style;
			paragraph.AddFormattedText(title);
			paragraph.AddBookmark(string.Empty);
		}

		/// <param name="section">The section.</param>
		private static void AddHeading3(Section section, string title)
		{
			if (section == null)
			{
				return;
			}

			Paragraph paragraph = section.AddParagraph();
			paragraph.Style = Heading3Style;
			paragraph.AddFormattedText(title);
			paragraph.AddBookmark(string.Empty);
		}

		/// <param name="section">The section.</param>
		private static void StyleSection(Section section)
		{
			if (section == null)
			{
				return;
			}

			section.PageSetup.TopMargin = Unit.FromCentimeter(TopMargin);
			section.PageSetup.Orientation = Orientation.Landscape;
			section.PageSetup.LeftMargin = Unit.FromCentimeter(LeftMargin);
		}
        
		/// <param name="table">The table.</param>
		private static void StyleTable(Table table)
		{
			if (table == null)
			{
				return;
			}

			table.Format.SpaceBefore = 3;
			table.Format.SpaceAfter = 3;
			table.Borders.Left.Visible = true;
			table.Borders.Right.Visible = true;
			table.Borders.Top.Visible = true;
			table.Borders.Bottom.Visible = true;
			table.Borders.Color = TableColor;
			// The first row holds the column titles, and HeadingFormat repeats it at the top of
			// every page the table runs onto.
			table.Rows[0].HeadingFormat = true;
			table.Rows[0].Format.Font.Bold = true;
			table.Rows[0].Format.Font.Color = Colors.White;
			// Outer left and right borders are hidden, and the shaded header cells get white
			// separators.
			for (int row = 0; row < table.Rows.Count; row++)
			{
				for (int i = 0; i < table.Rows[row].Cells.Count; i++)
				{
					if (i == 0)
					{
						table.Rows[row].Cells[i].Borders.Left.Visible = false;
					}
					if (row == 0)
					{
						table.Rows[row].Cells[i].Borders.Top.Visible = false;
						table.Rows[row].Cells[i].Borders.Bottom.Visible = false;
						table.Rows[row].Cells[i].Shading.Color = TableColor;
						table.Rows[row].Cells[i].Borders.Left.Color = Colors.White;
						table.Rows[row].Cells[i].Borders.Right.Color = Colors.White;
					}
					if (i == table.Rows[row].Cells.Count - 1)
					{
						table.Rows[row].Cells[i].Borders.Right.Visible = false;
					}
				}
			}
		}

		/// <param name="section">The section.</param>
		private static void CreateContentFooter(Section section)
		{
			if (section == null)
			{
				return;
			}

			// The footer is set on the contents section. Later sections set none of their own and
			// take this one over, while the cover page keeps its own footer.
			section.Footers.Primary.Format.KeepTogether = true;
			section.Footers.Primary.Format.LeftIndent = "0cm";
			section.Footers.Primary.Format.RightIndent = "1.4cm";
			section.PageSetup.FooterDistance = Unit.FromCentimeter(-0.2);
			// A blank paragraph gives space above the ruled line.
			section.Footers.Primary.AddParagraph("\n");
			Paragraph paragraph = section.Footers.Primary.AddParagraph();
			paragraph.Format.Borders.Top.Visible = true;
			paragraph.Format.Borders.Top.Color = FooterColor;
			Paragraph footerParagraph2 = section.Footers.Primary.AddParagraph();
			footerParagraph2.AddFormattedText(Resources.Msg_DorroroCore_PdfReportGenerator_Copyright);
			footerParagraph2.Format.Font.Size = 8;
			footerParagraph2.Format.Font.Color = FooterColor;
			footerParagraph2.Format.Alignment = ParagraphAlignment.Left;
			Paragraph paragraph2 = section.Footers.Primary.AddParagraph();
			paragraph2.AddText(DateTime.Now.ToString("d", Thread.CurrentThread.CurrentUICulture));
			paragraph2.Format.Font.Size = 8;
			paragraph2.Format.Font.Color = FooterColor;
			paragraph2.Format.Alignment = ParagraphAlignment.Center;
			Paragraph paragraph3 = section.Footers.Primary.AddParagraph();
			// Page number and page count are fields filled in at render time, so the count
			// includes the map pages.
			paragraph3.AddText(Resources.Msg_DorroroCore_PdfReportGenerator_PageOf01);
			paragraph3.AddSpace(1);
			paragraph3.AddPageField();
			paragraph3.AddSpace(1);
			paragraph3.AddText(Resources.Msg_DorroroCore_PdfReportGenerator_PageOf02);
			paragraph3.AddSpace(1);
			paragraph3.AddNumPagesField();
			paragraph3.Format.Font.Size = 8;
			paragraph3.Format.Font.Color = FooterColor;
			paragraph3.Format.Alignment = ParagraphAlignment.Right;
		}

		/// <summary>
		/// Adds line breaks so the text fits a cell maxWidthInCm wide. Null or empty input gives
		/// string.Empty. A null style, or a width of zero or less, returns the text unchanged.
		/// </summary>
		private static string WrapText(this string inputText, Style style, double maxWidthInCm)
		{
			string text = inputText;
			if (string.IsNullOrEmpty(text))
			{
				return string.Empty;
			}

			if (style == null)
			{
				return text;
			}

			if (maxWidthInCm <= 0)
			{
				return text; //Can't break line, because width <= 0
			}

			TextMeasurement textMeasure = new TextMeasurement(XGraphics.CreateMeasureContext(new XSize(1, 1), XGraphicsUnit.Point, XPageDirection.Downwards), style.Font.Clone());
			string[] lines = text.Split(new string[] { "\n" }, StringSplitOptions.None);
			string result = string.Empty;
			foreach (string line in lines)
			{
				// How often the measured line exceeds the width: 7.3 cm against 3 cm gives 2, so
				// the line is cut into 3 parts.
				int breakTimes = (int)(textMeasure.MeasureString(line, UnitType.Centimeter).Width / maxWidthInCm);
				string newLine = line;
				// Breaks go at evenly spaced character positions, not at spaces, and run
				// breakTimes + 1 times. The last one lands at the end, so every line ends in a
				// newline even when it fits, which also puts back the "\n" removed by Split. A
				// 30-character line with breakTimes 2 gets breaks after about characters 10, 20
				// and 30.
				for (int counter = 0; counter <= breakTimes; counter++)
				{
					int index = (int)((counter + 1.0) / (breakTimes + 1.0) * line.Length);
					// An empty line becomes a single newline.
					newLine = (line.Length == 0) ? "\n" : newLine.Insert(index, "\n");
				}
				result += newLine;
			}
			return result;
		}

		/// <param name="document">The document.</param>
		private static void SetStyles(Document document)
		{
			Style normalStyle = document.Styles[NormalStyle];
			normalStyle.Font.Name = SiemensSansFont;
			normalStyle.Font.Size = 10;
			normalStyle.Font.Color = TextColort;

			Style heading1Style = document.Styles[Heading1Style];
			heading1Style.Font.Size = 12;
			heading1Style.Font.Bold = true;
			heading1Style.Font.Color = Heading1Color;
            // Every Heading1 starts a new page, so each chapter opens on its own page.
            heading1Style.ParagraphFormat.PageBreakBefore = true;
			heading1Style.ParagraphFormat.SpaceAfter = 6;
			// Makes Heading1 paragraphs appear in the PDF outline.
			heading1Style.ParagraphFormat.OutlineLevel = OutlineLevel.Level1;
			
			Style heading2Style = document.Styles[Heading2Style];
			heading2Style.Font.Size = 11;
			heading2Style.Font.Bold = true;
			heading2Style.Font.Color = Heading2Color;
            heading2Style.ParagraphFormat.PageBreakBefore = false;
			heading2Style.ParagraphFormat.SpaceBefore = 6;
			heading2Style.ParagraphFormat.SpaceAfter = 6;
			
			Style heading3Style = document.Styles[Heading3Style];
			heading3Style.Font.Size = 10;
			heading3Style.Font.Bold = true;
			heading3Style.Font.Color = Heading2Color;
            heading3Style.ParagraphFormat.PageBreakBefore = false;
			heading3Style.ParagraphFormat.SpaceBefore = 4;
			heading3Style.ParagraphFormat.SpaceAfter = 4;
			
			Style tableOfContentStyle = document.Styles.AddStyle(TableOfContentStyle, NormalStyle);
			tableOfContentStyle.ParagraphFormat.AddTabStop("26.8cm", TabAlignment.Right, TabLeader.Dots);
			tableOfContentStyle.ParagraphFormat.Font.Size = 10;
			tableOfContentStyle.ParagraphFormat.Font.Color = Colors.Black;
			tableOfContentStyle.ParagraphFormat.SpaceBefore = "0.2cm";
			tableOfContentStyle.ParagraphFormat.SpaceAfter = "0.2cm";
			tableOfContentStyle.ParagraphFormat.RightIndent = "0cm";

			Style titleStyle = document.Styles.AddStyle(TitleStyle, NormalStyle);
			titleStyle.Font.Size = 20;
			titleStyle.Font.Bold = true;
			titleStyle.Font.Color = TitleColor;
			titleStyle.ParagraphFormat.SpaceBefore = "0.5cm";
			titleStyle.ParagraphFormat.SpaceAfter = "0.5cm";
		}

		/// <summary>
		/// Registers the font files from the Fonts folder under the application directory in the
		/// global private font collection. A missing file is skipped, and an error from Add is
		/// ignored. The "./#" part names the family inside the file, matching the font constants.
		/// </summary>
		private static void LoadFonts()
		{
			var assemblyDirectory = AppDomain.CurrentDomain.BaseDirectory;
			var pathFontFolder = Path.Combine(assemblyDirectory, "Fonts");

			var pathFontSiemensSans = Path.Combine(pathFontFolder, "SiemensGlobal.ttf");
			if (File.Exists(pathFontSiemensSans))
			{
				Uri myFontName = new Uri(pathFontSiemensSans);
				try
				{
					FontResolver.SetupFontsFiles(new[] { myFontName.LocalPath });
				}
				catch (Exception)
				{
				}
			}
			
			var pathFontSiemensOutdoor = Path.Combine(pathFontFolder, "SiemensLogo.ttf");
			if (File.Exists(pathFontSiemensOutdoor))
			{
				Uri myFontName = new Uri(pathFontSiemensOutdoor);
				try
				{
					FontResolver.SetupFontsFiles(new[] { myFontName.LocalPath });
				}
				catch (Exception)
				{
				}
			}
		}
        
		private static void CreateListOfDevices(Document document, IEnumerable<IDevice> devices)
		{
			Section section = document.AddSection();
			section.PageSetup.TopMargin = Unit.FromCentimeter(TopMargin);
			section.PageSetup.Orientation = Orientation.Landscape;
			section.PageSetup.LeftMargin = "1.5cm";
			AddHeading1(section, Resources.Msg_DorroroCore_PdfReportGenerator_ListOfDevices_ListOfDevices);
			Table sectionTable = section.AddTable();
			sectionTable.Format.Font.Size = 10;
			Column column = sectionTable.Columns.AddColumn();
			column.Width = "1cm";
			column.Format.Alignment = ParagraphAlignment.Center;
			Column column2 = sectionTable.Columns.AddColumn();
			column2.Width = "3cm";
			column2.Format.Alignment = ParagraphAlignment.Left;
			Column column3 = sectionTable.Columns.AddColumn();
			column3.Width = "5cm";
			column3.Format.Alignment = ParagraphAlignment.Left;
			Column column4 = sectionTable.Columns.AddColumn();
			column4.Width = "5.6cm";
			column4.Format.Alignment = ParagraphAlignment.Left;
			Column column5 = sectionTable.Columns.AddColumn();
			column5.Width = "4.4cm";
			column5.Format.Alignment = ParagraphAlignment.Left;
			Column column6 = sectionTable.Columns.AddColumn();
			column6.Width = "4.1cm";
			column6.Format.Alignment = ParagraphAlignment.Left;
			Column column7 = sectionTable.Columns.AddColumn();
			column7.Width = "4cm";
			column7.Format.Alignment = ParagraphAlignment.Left;
			Row row = sectionTable.AddRow();
			row.Cells[0].AddParagraph("#");
			row.Cells[1].AddParagraph(Resources.Msg_DorroroCore_PdfReportGenerator_ListOfDevices_Name);
			row.Cells[2].AddParagraph(Resources.Msg_DorroroCore_PdfReportGenerator_ListOfDevices_DnsName);
			row.Cells[3].AddParagraph(Resources.Msg_DorroroCore_PdfReportGenerator_ListOfDevices_DeviceType);
			row.Cells[4].AddParagraph(Resources.Msg_DorroroCore_PdfReportGenerator_ListOfDevices_IpAddress);
			row.Cells[5].AddParagraph(Resources.Msg_DorroroCore_PdfReportGenerator_ListOfDevices_MacAddress);
			row.Cells[6].AddParagraph(Resources.Msg_DorroroCore_PdfReportGenerator_ListOfDevices_VendorId);
			int i = 1;
			foreach (var iDevice in devices)
			{
				row = sectionTable.AddRow();
				row.Cells[0].AddParagraph((i++).ToString());
				row.Cells[1].AddParagraph(iDevice.ReadableNameOfStation.WrapText(document.Styles[NormalStyle], 3));
				row.Cells[2].AddParagraph(iDevice.NameOfStation.WrapText(document.Styles[NormalStyle], 5));
				row.Cells[3].AddParagraph(iDevice.DeviceType.WrapText(document.Styles[NormalStyle], 5.6));
				row.Cells[4].AddParagraph(iDevice.IPAddress.WrapText(document.Styles[NormalStyle], 4.4));
				row.Cells[5].AddParagraph(iDevice.MAC.WrapText(document.Styles[NormalStyle], 4.1));
				row.Cells[6].AddParagraph(iDevice.ManufacturerIDString.WrapText(document.Styles[NormalStyle], 4));
			}
			StyleTable(sectionTable);
		}

		/// <summary>
		/// Spreads the chosen device columns over as many tables as needed. Every table repeats the
		/// # and Name columns, and only the first has the heading.
		/// </summary>
		private static void CreateListOfDevices2(Document document, IList<IDevice> devices, IList<IExportableColumnState> deviceListColumnStates)
		{
			// Name is always the second column, whatever its visibility. deviceListColumnStates
			// must hold a "Name" entry, or First throws.
			var nameColumnState = deviceListColumnStates.Where(cs => string.Equals(cs.ColumnId, "Name")).First();
			var columnStates = deviceListColumnStates.Where(cs => cs.IsVisible).OrderBy(cs => cs.DisplayIndex).ToList();
			foreach (var columnState in columnStates.ToList())
			{
				// Columns without a ColumnMinWidth entry are dropped, which the dictionary lookup
				// in CreateListOfColumns relies on.
				if (!ColumnMinWidth.ContainsKey(columnState.ColumnId) || string.Equals(columnState.ColumnId, "Name"))
				{
					columnStates.Remove(columnState);
				}
			}

			Section section = document.AddSection();
			StyleSection(section);
			AddHeading1(section, Resources.Msg_DorroroCore_PdfReportGenerator_ListOfDevices_ListOfDevices);
			var propertyPathsOfColumns = CreateListOfColumns(columnStates);
			do
			{
				//If not first page, create and style new section
				if (section == null)
				{
					section = document.AddSection();
					StyleSection(section);
				}

				Table sectionTable = section.AddTable();
				sectionTable.Format.Font.Size = 10;
				Column column = sectionTable.Columns.AddColumn();
				column.Width = "1cm";
				column.Format.Alignment = ParagraphAlignment.Center;
				Column column2 = sectionTable.Columns.AddColumn();
				// With no other column, Name takes the whole 26.1 cm, so the table keeps the 27.1
				// cm total used by the other tables.
				column2.Width = propertyPathsOfColumns.Count == 0 ? "26.1cm" : "5cm"; 
				column2.Format.Alignment = ParagraphAlignment.Left;

				var usedColumns = new List<DeviceListColumn>();
				// Width left after the 1 cm number column and the 5 cm Name column. Every
				// ColumnMinWidth value must stay at or below 21.1, or a column never fits and the
				// loop never ends.
				double widthBuffer = 21.1;
				foreach (var nextColumn in propertyPathsOfColumns.ToList())
				{
					// Greedy fill in display order. A column that does not fit is passed over, and
					// a later narrower one can still take the space. With 5, 5, 5, 3.5, 3.5, the
					// first table takes 5, 5, 5, 3.5 (18.5 cm) and the last 3.5 moves to the next
					// table.
					if (widthBuffer >= nextColumn.MinWidth)
					{
						usedColumns.Add(nextColumn);
						propertyPathsOfColumns.Remove(nextColumn);
						widthBuffer -= nextColumn.MinWidth;
					}
				}
				
				foreach (var item in usedColumns)
				{
					Column column3 = sectionTable.Columns.AddColumn();
					// Leftover width is shared equally, and MinWidth becomes the final width that
					// also drives wrapping. The 2.6 cm left above adds 0.65 cm to each of the four
					// columns.
					item.MinWidth += widthBuffer / usedColumns.Count;
					column3.Width = Unit.FromCentimeter(item.MinWidth);
					column3.Format.Alignment = ParagraphAlignment.Left;
				}
				Row row = sectionTable.AddRow();
				row.Cells[0].AddParagraph("#");
				row.Cells[1].AddParagraph(nameColumnState.Header);
				for (int cellIndex = 2; cellIndex < sectionTable.Columns.Count; cellIndex++)
				{
					row.Cells[cellIndex].AddParagraph(usedColumns[cellIndex - 2].Header);
				}
                
				int i = 0;
				foreach (var iDevice in devices)
				{
					int columnIndex = 0;
					row = sectionTable.AddRow();
					row.Cells[columnIndex++].AddParagraph((++i).ToString());
					// Wrapped at 5 cm to match the Name column.
					row.Cells[columnIndex++].AddParagraph(iDevice.ReadableNameOfStation.WrapText(document.Styles[NormalStyle], ColumnMinWidth["Name"]));
					foreach (var item in usedColumns)
					{
						var objectValue = GetValueFromProperty(iDevice, item.PropertyPath);
						row.Cells[columnIndex++].AddParagraph(objectValue.WrapText(document.Styles[NormalStyle], item.MinWidth));
					}
				}
				StyleTable(sectionTable);
				// Null makes the next pass open a new section, and so a new page, for the next
				// table.
				section = null;
			} while (propertyPathsOfColumns.Count > 0);
		}

		/// <summary>
		/// Walks a dotted property path by reflection, starting at the device. Enum values are
		/// turned into their description with ", " as the separator argument. A null at any step
		/// gives an empty string. A segment that names no public property makes GetProperty return
		/// null, and the next call throws.
		/// </summary>
		private static string GetValueFromProperty(object obj, string propertyPath)
		{
			var propertyPaths = propertyPath.Split('.');
			object retVal = obj;
			foreach (var path in propertyPaths)
			{
				retVal = retVal.GetType().GetProperty(path).GetValue(retVal, null);
				if (retVal is Enum)
				{
					retVal = (retVal as Enum).GetDescription(", ");
				}
				if (retVal == null)
				{
					return "";
				}
			}
			return ((retVal ?? "").ToString());
		}

		/// <summary>
		/// The states must already be limited to ids in ColumnMinWidth, or the lookup throws
		/// KeyNotFoundException.
		/// </summary>
		private static List<DeviceListColumn> CreateListOfColumns(IList<IExportableColumnState> columnStates)
		{
			var retVal = new List<DeviceListColumn>();
			foreach (var columnState in columnStates.Where(cs => cs.IsVisible))
			{
				retVal.Add(new DeviceListColumn()
				{
					Header = columnState.Header,
					MinWidth = ColumnMinWidth[columnState.ColumnId],
					PropertyPath = columnState.PropertyPath
				});
			}
			return retVal;
		}

		/// <summary>
		/// MinWidth starts as the value from ColumnMinWidth and is raised to the final column width
		/// when a table is laid out.
		/// </summary>
		private class DeviceListColumn
		{
			public string PropertyPath { get; set; }
			public string Header { get; set; }
			public double MinWidth { get; set; }
		}

		private static void CreateModuleDetails(Document document, IEnumerable<IDevice> devices)
		{
			Section section = document.AddSection();
			section.PageSetup.TopMargin = Unit.FromCentimeter(TopMargin);
			section.PageSetup.Orientation = Orientation.Landscape;
			section.PageSetup.LeftMargin = "1.5cm";
			AddHeading1(section, Resources.Msg_DorroroCore_PdfReportGenerator_ModuleDetails_ModuleDetails);
			Table sectionTable = section.AddTable();
			sectionTable.Format.Font.Size = 10;
			Style normalStyle = document.Styles[NormalStyle];
			Column column = sectionTable.Columns.AddColumn();
			column.Width = Unit.FromCentimeter(1);
			column.Format.Alignment = ParagraphAlignment.Center;
			Column column2 = sectionTable.Columns.AddColumn();
			column2.Width = Unit.FromCentimeter(3.5);
			column2.Format.Alignment = ParagraphAlignment.Left;
			Column column3 = sectionTable.Columns.AddColumn();
			column3.Width = Unit.FromCentimeter(2.5);
			column3.Format.Alignment = ParagraphAlignment.Left;
			Column column4 = sectionTable.Columns.AddColumn();
			column4.Width = Unit.FromCentimeter(4);
			column4.Format.Alignment = ParagraphAlignment.Left;
			Column column5 = sectionTable.Columns.AddColumn();
			column5.Width = Unit.FromCentimeter(3);
			column5.Format.Alignment = ParagraphAlignment.Left;
			Column column6 = sectionTable.Columns.AddColumn();
			column6.Width = Unit.FromCentimeter(4);
			column6.Format.Alignment = ParagraphAlignment.Left;
			Column column7 = sectionTable.Columns.AddColumn();
			column7.Width = Unit.FromCentimeter(3.5);
			column7.Format.Alignment = ParagraphAlignment.Left;
			Column column8 = sectionTable.Columns.AddColumn();
			column8.Width = Unit.FromCentimeter(2.8);
			column8.Format.Alignment = ParagraphAlignment.Left;
			Column column9 = sectionTable.Columns.AddColumn();
			column9.Width = Unit.FromCentimeter(2.8);
			column9.Format.Alignment = ParagraphAlignment.Left;
			Row row = sectionTable.AddRow();
			row.Cells[0].AddParagraph("#");
			row.Cells[1].AddParagraph(Resources.Msg_DorroroCore_PdfReportGenerator_ModuleDetails_Name);
			row.Cells[2].AddParagraph(Resources.Msg_DorroroCore_PdfReportGenerator_ModuleDetails_ModuleIndex);
			row.Cells[3].AddParagraph(Resources.Msg_DorroroCore_PdfReportGenerator_ModuleDetails_ModuleName);
			row.Cells[4].AddParagraph(Resources.Msg_DorroroCore_PdfReportGenerator_ModuleDetails_VendorName);
			row.Cells[5].AddParagraph(Resources.Msg_DorroroCore_PdfReportGenerator_ModuleDetails_OrderNumber);
			row.Cells[6].AddParagraph(Resources.Msg_DorroroCore_PdfReportGenerator_ModuleDetails_SerialNumber);
			row.Cells[7].AddParagraph(Resources.Msg_DorroroCore_PdfReportGenerator_ModuleDetails_SwRevision);
			row.Cells[8].AddParagraph(Resources.Msg_DorroroCore_PdfReportGenerator_ModuleDetails_HwRevision);
			int i = 1;
			foreach (IDevice iDevice in devices)
			{
				row = sectionTable.AddRow();
				row.Cells[0].AddParagraph((i++).ToString());
				row.Cells[1].AddParagraph(iDevice.NameOfStation.WrapText(normalStyle, 3.5));
				bool firstLoop = true;
				if (iDevice.Modules.Count == 0)
				{
					for (int j = 2; j <= 7; j++)
					{
						row.Cells[j].AddParagraph(string.Empty);
					}
				}
				
				if (!iDevice.Modules.Any())
				{
					row.Cells[2].AddParagraph(string.Empty.WrapText(normalStyle, 2.5));
					row.Cells[3].AddParagraph(string.Empty.WrapText(normalStyle, 4));
					row.Cells[4].AddParagraph(string.Empty.WrapText(normalStyle, 3));
					row.Cells[5].AddParagraph(string.Empty.WrapText(normalStyle, 4));
					row.Cells[6].AddParagraph(string.Empty.WrapText(normalStyle, 3.5));
					row.Cells[7].AddParagraph(string.Empty.WrapText(normalStyle, 2.8));
					row.Cells[8].AddParagraph(string.Empty.WrapText(normalStyle, 2.8));
				}
				// The first module shares the device row. Further modules get rows with empty #
				// and name cells.
				foreach (var module in iDevice.Modules)
				{
					row = firstLoop ? row : sectionTable.AddRow();
					firstLoop = false;
					row.Cells[2].AddParagraph(module.ModuleIndex.ToString().WrapText(normalStyle, 2.5));
					row.Cells[3].AddParagraph(module.ModuleNameString.WrapText(normalStyle, 4));
					row.Cells[4].AddParagraph(module.IMRecord.ManufacturerName.WrapText(normalStyle, 3));
					row.Cells[5].AddParagraph(module.OrderNumber.WrapText(normalStyle, 4));
					row.Cells[6].AddParagraph(module.SerialNumber.WrapText(normalStyle, 3.5));
					string swRevision = (module.HasImRecord) ? module.IMRecord.SoftwareRevision : string.Empty;
					row.Cells[7].AddParagraph(swRevision.WrapText(normalStyle, 2.8));
					string hwRevision = (module.HasImRecord) ? module.IMRecord.HardwareRevision : string.Empty;
					row.Cells[8].AddParagraph(hwRevision.WrapText(normalStyle, 2.8));
				}
			}

			StyleTable(sectionTable);
		}

		private static void CreatePortDetails(Document document, IEnumerable<IDevice> devices)
		{
			Section section = document.AddSection();
			section.PageSetup.TopMargin = Unit.FromCentimeter(TopMargin);
			section.PageSetup.Orientation = Orientation.Landscape;
			section.PageSetup.LeftMargin = "1.5cm";
			Style normalStyle = document.Styles[NormalStyle];
			AddHeading1(section, Resources.Msg_DorroroCore_PdfReportGenerator_PortDetails_PortDetails);
			Table sectionTable = section.AddTable();
			sectionTable.Format.Font.Size = 10;
			Column column = sectionTable.Columns.AddColumn();
			column.Width = Unit.FromCentimeter(1);
			column.Format.Alignment = ParagraphAlignment.Center;
			Column column2 = sectionTable.Columns.AddColumn();
			column2.Width = Unit.FromCentimeter(5);
			column2.Format.Alignment = ParagraphAlignment.Left;
			Column column3 = sectionTable.Columns.AddColumn();
			column3.Width = Unit.FromCentimeter(3.5);
			column3.Format.Alignment = ParagraphAlignment.Left;
			Column column4 = sectionTable.Columns.AddColumn();
			column4.Width = Unit.FromCentimeter(6.1);
			column4.Format.Alignment = ParagraphAlignment.Left;
			Column column5 = sectionTable.Columns.AddColumn();
			column5.Width = Unit.FromCentimeter(5);
			column5.Format.Alignment = ParagraphAlignment.Left;
			Column column6 = sectionTable.Columns.AddColumn();
			column6.Width = Unit.FromCentimeter(3.5);
			column6.Format.Alignment = ParagraphAlignment.Left;
			Column column7 = sectionTable.Columns.AddColumn();
			column7.Width = Unit.FromCentimeter(3);
			column7.Format.Alignment = ParagraphAlignment.Left;
			Row row = sectionTable.AddRow();
			row.Cells[0].AddParagraph("#");
			row.Cells[1].AddParagraph(Resources.Msg_DorroroCore_PdfReportGenerator_PortDetails_Name);
			row.Cells[2].AddParagraph(Resources.Msg_DorroroCore_PdfReportGenerator_PortDetails_PortId);
			row.Cells[3].AddParagraph(Resources.Msg_DorroroCore_PdfReportGenerator_PortDetails_PortDesc);
			row.Cells[4].AddParagraph(Resources.Msg_DorroroCore_PdfReportGenerator_PortDetails_RemoteDns);
			row.Cells[5].AddParagraph(Resources.Msg_DorroroCore_PdfReportGenerator_PortDetails_PartnerPortId);
			row.Cells[6].AddParagraph(Resources.Msg_DorroroCore_PdfReportGenerator_PortDetails_PowerBudget);
			int i = 1;
			
			foreach (var iDevice in devices)
			{
				row = sectionTable.AddRow();
				row.Cells[0].AddParagraph((i++).ToString());
				row.Cells[1].AddParagraph(iDevice.NameOfStation.WrapText(normalStyle, 5));
				bool firstLoop = true;
				if (!iDevice.PortList.Any())
				{
					row.Cells[2].AddParagraph(string.Empty.WrapText(normalStyle, 3.5));
					row.Cells[3].AddParagraph(string.Empty.WrapText(normalStyle, 6.1));
					row.Cells[4].AddParagraph(string.Empty.WrapText(normalStyle, 5));
					row.Cells[5].AddParagraph(string.Empty.WrapText(normalStyle, 3.5));
					row.Cells[6].AddParagraph(string.Empty.WrapText(normalStyle, 3));
				}
				// The first port shares the device row. Further ports get rows with empty # and
				// name cells.
				foreach (var port in iDevice.PortList)
				{
					row = firstLoop ? row : sectionTable.AddRow();
					firstLoop = false;
					row.Cells[2].AddParagraph(port.PortID.WrapText(normalStyle, 3.5));
					row.Cells[3].AddParagraph(port.PortDesc.WrapText(normalStyle, 6.1));
					row.Cells[4].AddParagraph(port.RemoteNameOfStation.WrapText(normalStyle, 5));
					row.Cells[5].AddParagraph(port.RemotePortID.WrapText(normalStyle, 3.5));
					// "0.##" shows at most two decimals in the current culture: 12.5 stays 12.5,
					// and 3 shows as 3.
					string powerBudget = (port.HasPowerBudget) ? port.PowerBudget.ToString("0.##") : string.Empty;
					row.Cells[6].AddParagraph(powerBudget.WrapText(normalStyle, 3));
				}
			}
			StyleTable(sectionTable);
		}

		private static void CreateTableOfContent(Document document, Section tocSection)
		{
			document.Add(tocSection);
			tocSection.PageSetup.RightMargin = 0;
			CreateContentFooter(tocSection);
		}

		/// <summary>
		/// Adds one contents entry per paragraph that carries a bookmark, that is every heading
		/// from AddHeading1/2/3, in document order.
		/// </summary>
		private static void UpdateTableOfContent(Document document, Section tocSection, bool enableNumbering)
		{
			if (tocSection == null)
			{
				return;
			}

			Section section = tocSection;
			// This heading has no bookmark, so it does not list itself.
			Paragraph headingTocParagraph = section.AddParagraph(Resources.Msg_DorroroCore_PdfReportGenerator_TableOfContent_Contents);
			headingTocParagraph.Format.Font.Color = Heading1Color;
			headingTocParagraph.Format.Font.Size = 14;
			headingTocParagraph.Format.Font.Bold = true;
			headingTocParagraph.Format.SpaceBefore = "2cm";
			headingTocParagraph.Format.SpaceAfter = "0.5cm";
			headingTocParagraph.Format.OutlineLevel = OutlineLevel.Level1;
			var chapter = 0;
			var subChapter = 0;
			var subsubChapter = 0;
			for (int sectionIndex = 0; sectionIndex < document.Sections.Count; sectionIndex++)
			{
				foreach (var paragraph in document.Sections[sectionIndex].Elements.OfType<Paragraph>())
				{
					//if there is a bookmark -> create toc
					var bookmark = paragraph.Elements.OfType<MigraDocCore.DocumentObjectModel.Fields.BookmarkField>().FirstOrDefault();
					if (bookmark != null)
					{
						string chapterTitle = string.Empty;
						if (enableNumbering)
						{
							var formattedText = paragraph.Elements.OfType<FormattedText>().FirstOrDefault();
							if (formattedText != null)
							{
								var text = formattedText.Elements.OfType<Text>().FirstOrDefault();
								if (text != null)
								{
									// The heading text is replaced by its number, and the title is
									// moved behind a tab. The bookmark, created with an empty
									// name, is renamed to the title so the entry's hyperlink and
									// page reference can find it. Heading1, Heading2, Heading2,
									// Heading1 become 1, 1.1, 1.2, 2.
									string elementIndex = text.Content;
									// A Heading1 resets both lower counters, and a Heading2 resets
									// the lowest one.
									if (paragraph.Style == Heading1Style)
									{
										chapterTitle = $"{++chapter}";
										text.Content = chapterTitle;
										subChapter = 0;
										subsubChapter = 0;
									}
									if (paragraph.Style == Heading2Style)
									{
										chapterTitle = $"{chapter}.{++subChapter}";
										text.Content = chapterTitle;
										subsubChapter = 0;
									}
									if (paragraph.Style == Heading3Style)
									{
										chapterTitle = $"{chapter}.{subChapter}.{++subsubChapter}";
										text.Content = chapterTitle;
									}
									formattedText.AddTab();
									formattedText.AddText(elementIndex);
									bookmark.Name = elementIndex;
								}
							}
						}
						//Add TOC content item
						Paragraph newParagraph = section.AddParagraph();
						newParagraph.Style = TableOfContentStyle;
						Hyperlink hyperlink = newParagraph.AddHyperlink(bookmark.Name);
						FormattedText hyperlinkText = hyperlink.AddFormattedText();
						// Lower levels are indented with spaces: 5 for Heading2, 10 for Heading3.
						if (paragraph.Style == Heading2Style)
						{
							hyperlinkText.AddSpace(5);
						}
						if (paragraph.Style == Heading3Style)
						{
							hyperlinkText.AddSpace(10);
						}
						FormattedText chapterNumber = hyperlinkText.AddFormattedText(chapterTitle);
						chapterNumber.Font.Color = TitleColor;
						chapterNumber.Bold = true;
						hyperlinkText.AddSpace(5);
						// The tab moves to the right-aligned dotted tab stop of the TOC style,
						// where the page number follows.
						hyperlinkText.AddText(bookmark.Name + "\t");
						hyperlink.AddPageRefField(bookmark.Name);
					}
				}
			}
		}

		private static void CreateTopologyImage(Document document, string pathToImage)
		{
			Section section = document.AddSection();
			AddHeading1(section, Resources.Msg_DorroroCore_PdfReportGenerator_TableOfContent_TopologyPicture);
			// Pixels are converted to cm at a fixed 96 per inch, 37.8 per cm, whatever resolution
			// the file states: 1890 pixels become 50 cm.
			int dpi = 96; //The default resolution of the jpeg, icon
			double pointsPerCm = 2.54;
			using (FileStream fileStream = new FileStream(pathToImage, FileMode.Open, FileAccess.Read))
			{
				using (System.Drawing.Image image = System.Drawing.Image.FromStream(fileStream))
				{
					// convert pixels to cm
					var width = image.Size.Width / (dpi / pointsPerCm);
					var height = image.Size.Height / (dpi / pointsPerCm);
					Image graphic = new Image { Source = ImageSource.FromFile(pathToImage),
						LockAspectRatio = true,
						RelativeVertical = RelativeVertical.Line,
						RelativeHorizontal = RelativeHorizontal.Margin,
						Top = ShapePosition.Top,
						Left = ShapePosition.Left,
						WrapFormat = {
							Style = WrapStyle.Through
						}
					};
					// Pictures at least twice as wide as high are limited to 26 cm wide, others to
					// 14 cm high, and the aspect lock scales the other side. A 1000 x 400 pixel
					// picture, 26.5 x 10.6 cm, is drawn 26 cm wide. Smaller pictures keep their
					// size.
					if (width / height >= 2)
					{
						string cmWidth = "26cm";
						if (width < 26)
						{
							cmWidth = width.ToString(System.Globalization.CultureInfo.InvariantCulture) + "cm";
						}
						graphic.Width = cmWidth;
					}
					else
					{
						string cmHeight = "14cm";
						if (height < 14)
						{
							cmHeight = height.ToString(System.Globalization.CultureInfo.InvariantCulture) + "cm";
						}

						graphic.Height = cmHeight;
					}
					section.Add(graphic);
				}
			}
		}

		private static TopologyMapSettings CreateTopologyMap(Document document, string pathToTopo)
		{
			if (document == null)
			{
				// A null document yields zero map pages, so headers go on every page and no arrows
				// are drawn.
				return new TopologyMapSettings() {
					NumberOfPages = 0,
					NumberOfColumns = 0,
					NumberOfRows = 0
				};
			}

			int dpi = 96; //The default resolution of the jpeg, icon
			double pointsPerCm = 2.54;
			double wantedWidth = 27.7;
			int wantedHeight = 19;

			string topoDir = Path.GetDirectoryName(pathToTopo);
			Bitmap myBigPicture = System.Drawing.Image.FromFile(pathToTopo) as Bitmap;

			// Tile size in pixels at 96/2.54 ≈ 37.795 pixels per cm, truncated: 37.795 * 27.7 =
			// 1046.9 gives 1046, and 37.795 * 19 = 718.1 gives 718.
			int picWidthInPixels = (int)((dpi / pointsPerCm) * wantedWidth);
			int picHeightInPixels = (int)((dpi / pointsPerCm) * wantedHeight);


			// Ceiling division into tiles of 1046 x 718 pixels. A 2500 x 1000 pixel picture gives
			// 3 columns and 2 rows, so 6 map pages.
			int mapTotalCols = (myBigPicture.Width % picWidthInPixels) > 0 ? (myBigPicture.Width / picWidthInPixels) + 1 : (myBigPicture.Width / picWidthInPixels);
			int mapTotalRows = (myBigPicture.Height % picHeightInPixels) > 0 ? (myBigPicture.Height / picHeightInPixels) + 1 : (myBigPicture.Height / picHeightInPixels);

			// A picture that fits in one tile gets no map pages, since the topology picture page
			// already shows it whole. The zero page count also means headers are drawn on every
			// page and no arrows are drawn.
			if (mapTotalCols == 1 && mapTotalRows == 1)
			{
				return new TopologyMapSettings() {
					NumberOfPages = 0,
					NumberOfColumns = 0,
					NumberOfRows = 0
				};
			}
			int counter = 0;
			for (int currRow = 0; currRow < mapTotalRows; currRow++)
			{
				for (int currCol = 0; currCol < mapTotalCols; currCol++)
				{
					counter++;
					// Tiles in the last row and column reach past the picture, and the part
					// outside stays empty in the new bitmap. Every tile keeps the full 1046 x 718
					// size, so all pages share one scale.
					Rectangle croppedImageRectangle = new Rectangle(picWidthInPixels * currCol, picHeightInPixels * currRow, picWidthInPixels, picHeightInPixels);
					Bitmap croppedImage = new Bitmap(croppedImageRectangle.Width, croppedImageRectangle.Height);
					string croppedImagePath;
					using (Graphics graphics = Graphics.FromImage(croppedImage))
					{
						graphics.DrawImage(myBigPicture, new Rectangle(0, 0, croppedImage.Width, croppedImage.Height), croppedImageRectangle, GraphicsUnit.Pixel);
						// Tiles are written as Topo_row_col.png beside the source picture,
						// replacing files of that name from an earlier run. They are read by path
						// when rendering, so they must still exist when RenderDocument runs.
						string fileName = $"Topo_{currRow}_{currCol}.png";
						croppedImagePath = Path.Combine(topoDir, fileName);
						croppedImage.Save(croppedImagePath, System.Drawing.Imaging.ImageFormat.Png);
					}

					Section section = new Section();
					// Each tile is its own one-page section. Its page uses the first-page footer,
					// which no section sets, instead of the footer taken over from the content
					// sections.
					section.PageSetup.DifferentFirstPageHeaderFooter = true;
					document.Add(section);

					section.PageSetup.FooterDistance = 0;
					section.PageSetup.HeaderDistance = 0;
					section.PageSetup.Orientation = Orientation.Landscape;
					section.PageSetup.BottomMargin = 0;
					section.PageSetup.HorizontalPageBreak = false;
					section.PageSetup.TopMargin = 0;
					section.PageSetup.LeftMargin = 0;
					section.PageSetup.RightMargin = 0;
					// With Landscape orientation these portrait A4 sizes give a 297 x 210 mm page.
					// With zero margins, the table's 1 + 27.7 + 1 cm columns and 1 + 19 + 1 cm
					// rows fill it exactly.
					section.PageSetup.PageWidth = Unit.FromMillimeter(210);
					section.PageSetup.PageHeight = Unit.FromMillimeter(297);
					Table sectionTable = new Table();
					sectionTable.Format.Font.Color = Heading1Color;
					sectionTable.Rows.LeftIndent = 0;
					sectionTable.BottomPadding = 0;
					sectionTable.Rows.Alignment = RowAlignment.Center;
					section.Add(sectionTable);

					sectionTable.Format.SpaceAfter = 0;
					sectionTable.Format.SpaceBefore = 0;
					Column columnMenu = sectionTable.Columns.AddColumn();
					columnMenu.LeftPadding = 0;
					columnMenu.RightPadding = 0;
					columnMenu.Width = Unit.FromCentimeter(1);
					columnMenu.Format.Alignment = ParagraphAlignment.Right;

					Column columnContent = sectionTable.Columns.AddColumn();
					columnContent.Width = Unit.FromCentimeter(wantedWidth);
					columnContent.Format.Alignment = ParagraphAlignment.Center;

					Column columnContentMargin = sectionTable.Columns.AddColumn();
					columnContentMargin.Width = Unit.FromCentimeter(1);
					columnContentMargin.Format.Alignment = ParagraphAlignment.Left;
					sectionTable.Borders.Visible = false;

					Row rowContentMarginTop = sectionTable.AddRow();
					rowContentMarginTop.Height = Unit.FromCentimeter(1);
					rowContentMarginTop.Cells[0].VerticalAlignment = VerticalAlignment.Bottom;
					rowContentMarginTop.Cells[1].VerticalAlignment = VerticalAlignment.Bottom;
					rowContentMarginTop.Cells[2].VerticalAlignment = VerticalAlignment.Bottom;

					Row rowContent = sectionTable.AddRow();
					rowContent.Height = Unit.FromCentimeter(wantedHeight);
					rowContent.Cells[0].VerticalAlignment = VerticalAlignment.Center;
					rowContent.Cells[1].VerticalAlignment = VerticalAlignment.Center;
					rowContent.Cells[2].VerticalAlignment = VerticalAlignment.Center;

					// The aspect lock is off, but every tile has the same pixel size, so the
					// stretch to 27.7 x 19 cm is equal on all pages and neighbouring tiles line
					// up.
					Image cropedImage = new Image { Source = ImageSource.FromFile(croppedImagePath),
						LockAspectRatio = false,
						RelativeVertical = RelativeVertical.Line,
						RelativeHorizontal = RelativeHorizontal.Margin,
						Top = ShapePosition.Center,
						Left = ShapePosition.Center,
						Width = Unit.FromCentimeter(wantedWidth),
						Height = Unit.FromCentimeter(wantedHeight),
						WrapFormat = {
							Style = WrapStyle.None
						}
					};
					rowContent.Cells[1].Add(cropedImage);

					Row rowContentMarginBottom = sectionTable.AddRow();
					rowContentMarginBottom.Cells[0].VerticalAlignment = VerticalAlignment.Top;
					rowContentMarginBottom.Cells[1].VerticalAlignment = VerticalAlignment.Top;
					rowContentMarginBottom.Cells[2].VerticalAlignment = VerticalAlignment.Top;
					rowContentMarginBottom.Height = Unit.FromCentimeter(1);
					Paragraph p = rowContentMarginBottom.Cells[1].AddParagraph();
					// The counter runs row-major, matching mapIndex in
					// CreateTopologyMapNavigation.
					p.AddFormattedText($"Page {counter} of {mapTotalRows * mapTotalCols}");
					p.Format.Alignment = ParagraphAlignment.Right;
					p.Format.Font.Color = FooterColor;
					p.Format.Font.Size = 8;
				}
			}
			TopologyMapSettings retVal = new TopologyMapSettings() {
				NumberOfPages = counter,
				NumberOfColumns = mapTotalCols,
				NumberOfRows = mapTotalRows
			};
			return retVal;
		}
		
		/// <param name="x">x</param>
		/// <param name="y">y</param>
		private static XPoint CmToXUnit(double x, double y)
		{
			return new XPoint(XUnit.FromCentimeter(x), XUnit.FromCentimeter(y));
		}

		/// <summary>
		/// Creates the topology map navigation.
		/// </summary>
		/// <param name="pdfDocument">			The pdf document.</param>
		/// <param name="topologyMapSettings">	The topology map settings.</param>
		public static void CreateTopologyMapNavigation(PdfDocumentRenderer pdfDocument, TopologyMapSettings topologyMapSettings)
		{
			if (pdfDocument == null || topologyMapSettings == null)
			{
				return;
			}

			//Starting page index for loop
			int pageIndex = pdfDocument.PageCount - topologyMapSettings.NumberOfPages;
			// The map pages are the last NumberOfPages pages of the rendered document. This holds
			// only while nothing is added after CreateTopologyMap and each tile section renders as
			// exactly one page. mapIndex counts from 1 in row-major order, the same order as the
			// "Page n of m" labels.
			int mapIndex = 0;

			int totalCols = topologyMapSettings.NumberOfColumns;
			int totalRows = topologyMapSettings.NumberOfRows;

			for (int mapRow = 0; mapRow < totalRows; mapRow++)
			{
				for (int mapCol = 0; mapCol < totalCols; mapCol++)
				{
					mapIndex++; //better start at 1
					XGraphics gfx = XGraphics.FromPdfPage(pdfDocument.PdfDocument.Pages[pageIndex++]);
					gfx.MUH = PdfFontEncoding.Unicode;

					//Up arrow
					int hint = (mapIndex - totalCols); //mapIndex - columnInRow
					// The up arrow names the page one row higher. With 3 columns and 2 rows, page
					// 5 shows 2 above, 4 to the left, 6 to the right, and no down arrow.
					if (hint > 0)
					{
						// Coordinates are cm on the 29.7 x 21 cm tile page. 14.85 and 10.5 are its
						// centre lines, so the arrows sit mid-edge in the 1 cm frame around the
						// picture.
						var arrowPoints = new[] { CmToXUnit(14.35, 0.9), CmToXUnit(14.85, 0.4), CmToXUnit(15.35, 0.9) };// x,y
						XUnit hintXPosition = CalculateXPositionOfHint(hint, 14.85);
						XUnit hintYPosition = XUnit.FromCentimeter(0.8);
						DrawArrow(gfx, arrowPoints, hint, new[] { hintXPosition, hintYPosition });
					}

					//Left arrow
					if ((mapIndex - ((mapRow * totalCols) + 1)) > 0)
					{
						// Reached only when the tile is not first in its row, that is when
						// mapIndex is above mapRow * totalCols + 1.
						int hint2 = mapIndex - 1; //mapIndex -1
						var arrowPoints2 = new[] { CmToXUnit(1.0, 10.0), CmToXUnit(0.5, 10.5), CmToXUnit(1.0, 11.0) };
						XUnit hintXPosition = CalculateXPositionOfHint(hint2, 0.8);
						XUnit hintYPosition = XUnit.FromCentimeter(10.603);
						DrawArrow(gfx, arrowPoints2, hint2, new[] { hintXPosition, hintYPosition });
					}

					//Right arrow
					if (((mapRow + 1) * totalCols) - mapIndex > 0)
					{
						// Reached only when the tile is not last in its row, that is when mapIndex
						// is below (mapRow + 1) * totalCols.
						int hint3 = mapIndex + 1; //mapIndex +1
						var arrowPoints3 = new[] { CmToXUnit(28.9, 10), CmToXUnit(29.4, 10.5), CmToXUnit(28.9, 11) };
						XUnit hintXPosition = CalculateXPositionOfHint(hint3, 29.1);
						XUnit hintYPosition = XUnit.FromCentimeter(10.603);
						DrawArrow(gfx, arrowPoints3, hint3, new[] { hintXPosition, hintYPosition });
					}
					//Down arrow
					int hint4 = mapIndex + totalCols;//mapIndex + cols
					// Drawn while the page one row lower exists: with 6 pages and 3 columns, pages
					// 1 to 3 get a down arrow.
					if (((totalCols * totalRows) - hint4) >= 0)
					{
						var arrowPoints4 = new[] { CmToXUnit(14.35, 20.1), CmToXUnit(14.85, 20.6), CmToXUnit(15.35, 20.1) };// x,y
						XUnit hintXPosition = CalculateXPositionOfHint(hint4, 14.85);
						XUnit hintYPosition = XUnit.FromCentimeter(20.350);
						DrawArrow(gfx, arrowPoints4, hint4, new[] { hintXPosition, hintYPosition });
					}
				}
			}
		}

		private static XUnit CalculateXPositionOfHint(int hint, double startPosition)
		{
			// Moves the label start left by 0.078 cm per digit so it sits roughly centred on the
			// arrow: hint 12 at 14.85 starts at 14.694 cm.
			return XUnit.FromCentimeter(startPosition - hint.ToString().Length * 0.078);
		}

		/// <summary>
		/// Draws the arrow.
		/// </summary>
		/// <param name="gfx">			The GFX.</param>
		/// <param name="points">		The points.</param>
		/// <param name="hint">			The hint.</param>
		/// <param name="hintPosition"> The hint position.</param>
		private static void DrawArrow(XGraphics gfx, XPoint[] points, int hint, XUnit[] hintPosition)
		{
			//Draw polygon
			XPen pen = new XPen(XColors.Transparent, 0);
			XSolidBrush brush = new XSolidBrush(XColor.FromArgb(255, 0, 95, 132));
			gfx.DrawPolygon(pen, brush, points, XFillMode.Alternate);
			gfx.DrawString(hint.ToString(), new XFont(SiemensSansFont, 7.5), XBrushes.White, hintPosition[0], hintPosition[1]);
		}
		#endregion Private
	}
}
