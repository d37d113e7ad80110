/*
 * Defines generic event arguments and delegates for installing and uninstalling elements. The
 * installed case carries the new element and the element it replaced, the uninstalling case only
 * the element, and both are fixed at construction.
 */
using System;

namespace ProjectFramework.Common
{
    public delegate void ElementInstalledDelegate<I>(Object sender, ElementInstalledEventArgs<I> e);

    public class ElementInstalledEventArgs<I>: EventArgs
    {
        private readonly I _element;
        private readonly I _replacedElement;
        
        /// <summary>
        /// Stores both values as given, with no null or default checks.
        /// </summary>
        public ElementInstalledEventArgs(I element, I replacedElement)
        {
            _element = element;
            _replacedElement = replacedElement;
        }

        public I Element
        {
            get { return _element; }
        }

        public I ReplacedElement
        {
            get { return _replacedElement; }
        }
    }

    public delegate void ElementUninstallingDelegate<T>(Object sender, ElementUninstallingEventArgs<T> e);

    public class ElementUninstallingEventArgs<I> : EventArgs
    {
        private readonly I _element;

        public ElementUninstallingEventArgs(I element)
        {
            _element = element;
        }

        public I Element
        {
            get { return _element; }
        }
    }
}
