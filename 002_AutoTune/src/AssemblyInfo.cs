#region Using directives
using System;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
#endregion

// General Information about an assembly is controlled through the following 
// set of attributes. Change these attribute values to modify the information
// associated with an assembly.
[assembly: AssemblyTitle("AutoTune")]
[assembly: AssemblyCompany("Northwind Devices")]
[assembly: AssemblyProduct("AutoTune")]
[assembly: AssemblyCopyright("Copyright Northwind Devices ©  2011-2019")] 
[assembly: AssemblyTrademark("")] 
[assembly: AssemblyCulture("")]

// This sets the default COM visibility of types in the assembly to invisible.
// If you need to expose a type to COM, use [ComVisible(true)] on that type.
[assembly: ComVisible(false)]

// The tests reach the optimizers, which are internal.
[assembly: InternalsVisibleTo("Tests")]

//The following GUID is for the ID of the typelib if this project is exposed to COM
[assembly: Guid("C5ADF536-23A9-40BF-8053-A2E30A961E7E")]

// Version information for an assembly consists of the following four values:
//
//      Major Version
//      Minor Version 
//      Build Number
//      Revision
//
[assembly: AssemblyVersion("8.0.0.36")]
[assembly: AssemblyFileVersion("8.0.0.36")]
