/*
 * Lets long operations report a status message and an integer progress value to a dialog.
 */
using System;

namespace telrara.Controls
{
    public interface IProgressDialog
    {
        void setMessage(String message);
        void setProgress(int progress);
        double getProgress();

    }
}
