using System;
using LANLALOR.References;

namespace LANLALOR.CodeAPI.References
{
	/// <summary>
	/// Represents a collection of references.
	/// </summary>
	[Serializable]
	public class References : IReferences
	{
		#region Private
        private DBReferences.ReferenceSchemaCollection _referenceSchema = null;
		private bool _isLoaded = false;
		private ReferenceItemCollection _items = new ReferenceItemCollection();
		#endregion

		public References() {}

		#region IReferences Members

		/// <summary>
		/// Returns the reference items that have been registered.
		/// </summary>
		public ReferenceItemCollection Items
		{
			get {	return _items; 	} 
		}

		/// <summary>
		/// Gets or sets a value that indicates whether the reference collection
		/// has been loaded.
		/// </summary>
		public bool IsLoaded
		{
			get { return _isLoaded; }
			set { _isLoaded = value; }
		}

        public DBReferences.ReferenceSchemaCollection Schema
        {
            get { return _referenceSchema; }
            set { _referenceSchema = value; }
        }

        /// <summary>
        /// Gets the reference item with the specified name.
        /// </summary>
        /// <param name="referenceName">The name of the reference item to get.</param>
        /// <returns>The reference item with the specified name.</returns>
        /// <exception cref="System.IndexOutOfRangeException">Reference was not found.</exception>
        public ReferenceItem GetReference(string referenceName)
        {
            // Returns null, not an exception, before anything is registered; after that an unknown
            // name throws.
            if (!IsLoaded) return null;

            foreach (ReferenceItem item in _items)
            {
                // Items are matched by the string form of Value, and the first match wins if names
                // repeat.
                if (item.Value.ToString() == referenceName)
                    return item;
            }
            throw new IndexOutOfRangeException(String.Format("Справочник \"{0}\" не найден.", referenceName));
        }

        /// <summary>
        /// Registers a reference item.
        /// </summary>
        /// <param name="reference">The reference item to register.</param>
        public void RegisterReference(ReferenceItem reference)
        {
            // Registering any item marks the collection loaded, which enables GetReference.
            _isLoaded = true;
            _items.Add(reference);
        }

        /// <summary>
        /// Unregisters a reference item.
        /// </summary>
        /// <param name="reference">The reference item to unregister.</param>
        /// <exception cref="System.ArgumentNullException">reference is null.</exception>
        public void UnregisterReference(ReferenceItem reference)
        {
            if (reference == null)
                throw new ArgumentNullException("reference", "References.UnregisterReference");
            _items.Remove(reference);
        }

        #endregion

        /// <summary>
        /// Determines the conflicts in the collection of items
        /// </summary>
        public void TryResolveConflicts()
        {
            // Root items get level -1, so their direct children become 0 and each deeper item is
            // one more than its parent: root -1, child 0, grandchild 1.
            for (int i = 0; i < _items.Count; i++)
            {
                _items[i].Level = -1;
            }
            ResolveParentConflicts();
        }

        /// <summary>
        /// Determines the conflicts of their children
        /// </summary>
        private void ResolveParentConflicts()
        {
            for (int i = 0; i < _items.Count; i++)
            {
                for (int j = 0; j < _items[i].Items.Count; j++)
                {
                    _items[i].Items[j].Level = 0;
                    // Root items are never set as Parent of their children; Parent links start one
                    // level down.
                    ResolveParentItemConflicts(_items[i].Items[j]);
                }
            }
        }

        /// <summary>
        /// Sets the parent and determines conflicts
        /// </summary>
        private void ResolveParentItemConflicts(ReferenceItem referenceItem)
        {
            // Recursion follows Items with no cycle check, so an item that contains itself would
            // never return.
            for (int i = 0; i < referenceItem.Items.Count; i++)
            {
                referenceItem.Items[i].Parent = referenceItem;
                referenceItem.Items[i].Level = referenceItem.Level + 1;
                ResolveParentItemConflicts(referenceItem.Items[i]);
            }
        }

        #region IReferences Members


        IReferenceItem IReferences.GetReference(string referenceName)
        {
            return GetReference(referenceName);
        }

        #endregion
    }
}
