namespace Broker.Statement
{
	partial class StatementReport
	{
		private System.ComponentModel.IContainer components = null;

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Designer generated code

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(StatementReport));
			this.Detail = new DevExpress.XtraReports.UI.DetailBand();
			this.xrRichText1 = new DevExpress.XtraReports.UI.XRRichText();
			this.TopMargin = new DevExpress.XtraReports.UI.TopMarginBand();
			this.BottomMargin = new DevExpress.XtraReports.UI.BottomMarginBand();
			this.xrRichText2 = new DevExpress.XtraReports.UI.XRRichText();
			((System.ComponentModel.ISupportInitialize)(this.xrRichText1)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.xrRichText2)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			// 
			// Detail
			// 
			this.Detail.Controls.AddRange(new DevExpress.XtraReports.UI.XRControl[] {
			this.xrRichText1});
			this.Detail.HeightF = 229.1667F;
			this.Detail.Name = "Detail";
			this.Detail.Padding = new DevExpress.XtraPrinting.PaddingInfo(0, 0, 0, 0, 100F);
			this.Detail.TextAlignment = DevExpress.XtraPrinting.TextAlignment.TopLeft;
			// 
			// xrRichText1
			// 
			this.xrRichText1.Font = new System.Drawing.Font("Times New Roman", 9.75F);
			this.xrRichText1.LocationFloat = new DevExpress.Utils.PointFloat(5.000003F, 5.000003F);
			this.xrRichText1.Name = "xrRichText1";
			this.xrRichText1.SerializableRtfString = resources.GetString("xrRichText1.SerializableRtfString");
			this.xrRichText1.SizeF = new System.Drawing.SizeF(812.625F, 219.375F);
			// 
			// TopMargin
			// 
			this.TopMargin.HeightF = 25F;
			this.TopMargin.Name = "TopMargin";
			this.TopMargin.Padding = new DevExpress.XtraPrinting.PaddingInfo(0, 0, 0, 0, 100F);
			this.TopMargin.TextAlignment = DevExpress.XtraPrinting.TextAlignment.TopLeft;
			// 
			// BottomMargin
			// 
			this.BottomMargin.Controls.AddRange(new DevExpress.XtraReports.UI.XRControl[] {
			this.xrRichText2});
			this.BottomMargin.HeightF = 106F;
			this.BottomMargin.Name = "BottomMargin";
			this.BottomMargin.Padding = new DevExpress.XtraPrinting.PaddingInfo(0, 0, 0, 0, 100F);
			this.BottomMargin.TextAlignment = DevExpress.XtraPrinting.TextAlignment.TopLeft;
			// 
			// xrRichText2
			// 
			this.xrRichText2.Font = new System.Drawing.Font("Times New Roman", 9.75F);
			this.xrRichText2.LocationFloat = new DevExpress.Utils.PointFloat(5.000003F, 6.249937F);
			this.xrRichText2.Name = "xrRichText2";
			this.xrRichText2.SerializableRtfString = resources.GetString("xrRichText2.SerializableRtfString");
			this.xrRichText2.SizeF = new System.Drawing.SizeF(812.625F, 93.12508F);
			this.xrRichText2.PrintOnPage += new DevExpress.XtraReports.UI.PrintOnPageEventHandler(this.xrRichText2_PrintOnPage);
			// 
			// StatementReport
			// 
			this.Bands.AddRange(new DevExpress.XtraReports.UI.Band[] {
			this.Detail,
			this.TopMargin,
			this.BottomMargin});
			this.Margins = new System.Drawing.Printing.Margins(20, 8, 25, 106);
			this.Version = "15.2";
			((System.ComponentModel.ISupportInitialize)(this.xrRichText1)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.xrRichText2)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();
		}

		#endregion

		private DevExpress.XtraReports.UI.DetailBand Detail;
		private DevExpress.XtraReports.UI.TopMarginBand TopMargin;
		private DevExpress.XtraReports.UI.BottomMarginBand BottomMargin;
		private DevExpress.XtraReports.UI.XRRichText xrRichText1;
		private DevExpress.XtraReports.UI.XRRichText xrRichText2;
	}
}
