/*
 * Builds a printable report from caller-supplied HTML. The Detail band shows that HTML in
 * xrRichText1, and the bottom margin shows a fixed block of numbered footnotes in xrRichText2. Two
 * event handlers adjust printing: one strips row autofit from the main text's RTF before it
 * prints, and the other keeps the footnotes to the first page.
 */
using System;
using DevExpress.XtraReports.UI;
using U2UConsult.RichHtmlTextBlock;

namespace Broker.Statement
{
	public partial class StatementReport : DevExpress.XtraReports.UI.XtraReport
	{
		public StatementReport(string html)
		{
			InitializeComponent();
			xrRichText1.Html = html;

			#region "Исправляем ширину документаб отправляемого на печать 
			xrRichText1.BeforePrint += XrRichText1_BeforePrint;
			#endregion
			xrRichText2.Html = @"<?xml version=""1.0"" encoding=""UTF-8""?>
 <html xmlns=""http://www.w3.org/1999/xhtml\"">
  <head>
    <title></title>
	<style>
   p {
    margin-top: 0.2em;
    margin-bottom: 0em;
   }
  </style>
  </head>
  <body>
<table>
		<tr>
			<td width=""15""/>
			<td>				
				<p style='margin-top:1.2em'>__________________________________</p>
				<p style='font-size:6pt'>1 Может быть указан на уровне первых шести знаков классификационного кода товара по ТН ВЭД ТС;</p>
				<p style='font-size:6pt'>2 Если в соответствии с ТН ВЭД ТС в отношении декларируемых товаров применяется дополнительная единица измерения, то количество товара в основной единице может не указываться;</p>
				<p style='font-size:6pt'>3 При отсутствии дополнительных единиц измерения код дополнительной единицы измерения не указывается;</p>
				<p style='font-size:6pt'>4 Применяется по усмотрению декларанта или таможенного представителя для указания иных сведений, которые он сочтет необходимым указать для таможенных операции</p>
			</td>
			<td width=""15""/>
		</tr>
	</table>
		
  </body>
</html>";
		}


#region "Исправляем ширину документаб отправляемого на печать 
		private void XrRichText1_BeforePrint(object sender, System.Drawing.Printing.PrintEventArgs e)
		{
			var rtf = xrRichText1.Rtf;
			// \trautofit1 is the RTF control word that lets table rows autofit, so removing it
			// keeps the widths set in the content. The null-conditional leaves a null Rtf as null.
			rtf = rtf?.Replace(@"\trautofit1", "");
			xrRichText1.Rtf = rtf;
		}
    #endregion


    #region Functions

    private void xrRichText2_PrintOnPage(object sender, PrintOnPageEventArgs e)
		{
			// Every page after index 0 cancels the footnote block, so it prints once per report.
			if (e.PageIndex != 0)
			{
				e.Cancel = true;
			}
		}

		#endregion
	}
}
