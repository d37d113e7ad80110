/*
 * Marks a class as a work control. It carries a type identifier and header text, both required and
 * non-empty, plus optional settings: whether modules go into the packet, whether the control must
 * be designed, an embedded image path, the names of the designer and composition provider types,
 * and the initial stream files. It can be applied once per class and is not inherited by
 * subclasses.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace PluginSdk.WorkControls
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public class WorkControlAttribute : Attribute
    {
        private readonly string _typeIdentifier = string.Empty;
        private readonly string _headerText = string.Empty;
        /// <summary>
        /// Defaults to true; the other optional settings start as false or an empty string.
        /// </summary>
        private bool _putModulesToPacket = true;
        private bool _mustBeDesigned = false;
        private string _embeddedImage = string.Empty;
        private string _designerType = string.Empty;
        private string _compositionProviderType = string.Empty;
        private readonly List<string> _initialStreamsFiles = new List<string>();

        public WorkControlAttribute(string typeIdentifier, string headerText)
        {
            if (string.IsNullOrEmpty(typeIdentifier)) throw new ArgumentException("Неверный typeIdentifier", "typeIdentifier");
            if (string.IsNullOrEmpty(headerText)) throw new ArgumentException("Неверный headerText", "headerText");
            _typeIdentifier = typeIdentifier;
            _headerText = headerText;
        }

        public string TypeIdentifier
        {
            get { return _typeIdentifier; }
        }

        public string HeaderText
        {
            get { return _headerText; }
        }

        public bool PutModulesToPacket
        {
            get { return _putModulesToPacket; }
            set { _putModulesToPacket = value; }
        }

        public bool MustBeDesigned
        {
            get { return _mustBeDesigned; }
            set { _mustBeDesigned = value; }
        }

        public string ImageEmbeddedResourcePath
        {
            get { return _embeddedImage; }
            set { _embeddedImage = value; }
        }

        public string DesignerType
        {
            get { return _designerType; }
            set { _designerType = value; }
        }

        public string CompositionProviderType
        {
            get { return _compositionProviderType; }
            set { _compositionProviderType = value; }
        }

        public string[] InitialStreamsFiles
        {
            // Returns a copy, so changing the array does not change the attribute.
            get { return _initialStreamsFiles.ToArray(); }
            // Setting replaces the whole list, and null leaves it empty.
            set { _initialStreamsFiles.Clear(); if (value == null) return; _initialStreamsFiles.AddRange(value); }
        }
    }
}
