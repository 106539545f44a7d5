/*
 * Declares a project object that holds a single folder path.
 */
using telrara.Objects;
using System;

namespace rsk.Objects
{
    public interface IImageFolder : IObject, ICloneable
    {
        string FolderPath { get; set; }        
    }
}
