namespace DrameTro.OQ.GSP
{
  partial class FormHtml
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

    private void InitializeComponent()
    {
      this.webBrowserHtml = new System.Windows.Forms.WebBrowser();
      this.SuspendLayout();
      // 
      // webBrowserHtml
      // 
      this.webBrowserHtml.Dock = System.Windows.Forms.DockStyle.Fill;
      this.webBrowserHtml.Location = new System.Drawing.Point(0, 0);
      this.webBrowserHtml.MinimumSize = new System.Drawing.Size(20, 20);
      this.webBrowserHtml.Name = "webBrowserHtml";
      this.webBrowserHtml.Size = new System.Drawing.Size(899, 481);
      this.webBrowserHtml.TabIndex = 0;
      // 
      // FormHtml
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.ClientSize = new System.Drawing.Size(899, 481);
      this.Controls.Add(this.webBrowserHtml);
      this.Name = "FormHtml";
      this.Text = "FormHtml";
      this.ResumeLayout(false);
    }

    private System.Windows.Forms.WebBrowser webBrowserHtml;
  }
}
