/*
 * Marks a class as a data designer for a work control by giving it a non-empty type identifier. It
 * can be applied once per class and is not inherited.
 */
using System;

namespace PluginSdk.WorkControls
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public class WorkControlDataDesignerAttribute : Attribute
    {
        private readonly string _typeIdentifier = string.Empty;

        public WorkControlDataDesignerAttribute(string typeIdentifier)
        {
            if (string.IsNullOrEmpty(typeIdentifier)) throw new ArgumentException("Неверный typeIdentifier", "typeIdentifier");
            _typeIdentifier = typeIdentifier;
        }

        public string TypeIdentifier
        {
            get { return _typeIdentifier; }
        }
    }
}
