using System;
using System.Windows.Forms;

namespace DrameTro.OQ.GSP
{
  public partial class FormHtml : Form
  {
    public FormHtml()
    {
      CheckForIllegalCrossThreadCalls = false;
      InitializeComponent();

    }

    /// <summary>
    /// Replaces the whole page on every call; nothing is appended.
    /// </summary>
    public void ShowHtml(String title, String strHtml)
    {
      // A call from another thread is handed to the form's UI thread.
      if (this.InvokeRequired)
      {
        this.Invoke(new Action(() => ShowHtml(title, strHtml)));
        return;
      }
      this.Text = title;
      this.webBrowserHtml.DocumentText = strHtml;
    }
  }
}
