/*
 * Declares a cloneable IProperty with double MinValue and MaxValue bounds.
 */
using System;

using System.Windows;
using System.Windows.Controls;


namespace telrara.Objects
{
    public interface ILimitedProperty: IProperty, ICloneable
    {
        double MinValue { get; set; }
        double MaxValue { get; set; }
    }
}
