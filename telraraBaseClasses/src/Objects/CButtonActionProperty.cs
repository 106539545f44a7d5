/*
 * String-valued property that also holds an Action delegate in ClickAction.
 */
using telrara.Common;
using System;
using System.Windows.Forms;

namespace telrara.Objects
{
    public class CButtonActionProperty : CProperty<string>
    {
        public CButtonActionProperty()
        { }

        public Action ClickAction;
    }
}
