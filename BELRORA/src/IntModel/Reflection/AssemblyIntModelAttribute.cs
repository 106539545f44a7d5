/*
 * Declares an assembly-level attribute that carries a version string, and applies it to this
 * assembly with "1.0".
 */
using System;

[assembly: BELRORA.IntModel.Reflection.AssemblyIntModel("1.0")]

namespace BELRORA.IntModel.Reflection
{
  [AttributeUsage(AttributeTargets.Assembly, Inherited=false)]
  [System.Runtime.InteropServices.ComVisible(true)]
  public sealed class AssemblyIntModelAttribute : Attribute{
     private string _version;
     public AssemblyIntModelAttribute(string version) {
       _version=version;
     }

     public string Version {
        get { return _version; }
     }
  }
}
