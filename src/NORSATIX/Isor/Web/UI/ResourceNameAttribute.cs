/*
 * Declares an assembly-level attribute, at most one per assembly and not inherited, that carries
 * one settable name string.
 */
namespace NORSATIX.Isor.Web.UI
{
    using System;

    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = false, Inherited = false)]
    public class ResourceNameAttribute : Attribute
    {
        public ResourceNameAttribute(string name)
        {
            this.Name = name;
        }

        public string Name { get; set; }
    }
}
