using System.Reflection;
using Ixnevia.Client;

[assembly: AssemblyVersion(VersionNumber.VERSION_NUMBER)]
[assembly: AssemblyFileVersion(VersionNumber.VERSION_NUMBER)]
[assembly: AssemblyCompany(VersionNumber.COMPANY_NAME)]
[assembly: AssemblyProduct(VersionNumber.PRODUCT_NAME)]
[assembly: AssemblyCopyright(VersionNumber.COPYRIGHT)]
[assembly: AssemblyConfiguration(VersionNumber.ASSEMBLY_CONFIGURATION)]
