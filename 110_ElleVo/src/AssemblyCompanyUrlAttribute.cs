/*
 * Assembly-only attribute that stores one URL string in a settable CompanyUrl property.
 */
using System;

[AttributeUsage(AttributeTargets.Assembly)]
public class AssemblyCompanyUrlAttribute : Attribute
{
    public AssemblyCompanyUrlAttribute(string url)
    {
        CompanyUrl = url;
    }

    public string CompanyUrl { get; set; }
}
