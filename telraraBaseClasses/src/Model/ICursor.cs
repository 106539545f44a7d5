/*
 * Declares a cursor that holds one current IObject, with a switch for its change messages.
 */
using System;

using telrara.Objects;

namespace telrara.Model
{
    public interface ICursor
    {
        IObject Object { get; set; }
        void enableCursorChangeMessages(bool isEnable);
    }
}
