/*
 * Process-wide singleton that writes calculation log text into one TextBox supplied by SetMemo.
 * Add and RewriteLastLine run their edits on the UI thread, wait for them, then pump pending
 * events so the text appears during long work. GetLastLine reads the text on the main thread and
 * calls itself there when it is invoked from another thread. SetMemo must come before Clear, which
 * uses the box directly.
 */
namespace BELRORA
{
  using System;
  using System.Windows.Controls;

  using System.Windows;

  /// <summary>
  /// Класс контроллер вывода логов расчета
  /// </summary>
  public class CLogController
  {
    private static CLogController self;

    private TextBox memo;

    public static CLogController GetInstance()
    {
      if (self == null)
      {
        self = new CLogController();
      }

      return self;
    }

    public void SetMemo(TextBox _memo)
    {
      this.memo = _memo;
      this.Clear();
    }

    public void Clear()
    {
      this.memo.Clear();
    }

    public void Add(string s)
    {
      if (this.memo == null) { return; }

      CCommonFunctions.RunInMainThreadWait(() =>
      {
        GetInstance().memo.AppendText(s);
        GetInstance().memo.ScrollToEnd();
        CCommonFunctions.DoEvents();
      });
    }

    public void RewriteLastLine(string s)
    {
      if (GetInstance().memo == null) return;

      CCommonFunctions.RunInMainThreadWait(() =>
      {
        // The selection covers the tail of the text, which is the last line. With text
        // "Step\r\n50%", length 9 and last-line length 3, the selection starts at 6 and "50%" is
        // replaced.
        int linelen = GetInstance().memo.GetLineLength(GetInstance().memo.LineCount - 1);

        GetInstance().memo.SelectionStart = GetInstance().memo.Text.Length - linelen;

        GetInstance().memo.SelectionLength = linelen;

        GetInstance().memo.SelectedText = s;

        CCommonFunctions.DoEvents();
      });
    }

    public String GetLastLine()
    {
      String res = "";
      if (GetInstance().memo != null)
      {
        if (CCommonFunctions.IsMainThread())
        {
          // Reading through the selection leaves the last line selected in the box.
          int linelen = GetInstance().memo.GetLineLength(GetInstance().memo.LineCount - 1);

          GetInstance().memo.SelectionStart = GetInstance().memo.Text.Length - linelen;

          GetInstance().memo.SelectionLength = linelen;

          res = GetInstance().memo.SelectedText;
        }
        else
        {
          CCommonFunctions.RunInMainThreadWait(delegate ()
          {
            // On the main thread the recursive call takes the direct branch, and the closure
            // carries its result back to res.
            res = GetLastLine();
          });
        }
      }
      return res;
    }
  }

}
