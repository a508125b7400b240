namespace Structure
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Compares two files from within a list. Used for the LuminaireList.
    /// </summary>
    [Serializable]
    public class FileComparer : IEqualityComparer<File>
    {
        #region Public Methods
        /// <summary>
        /// Determines whether the specified objects are equal.
        /// </summary>
        /// <param name="x">The first object of type File to compare.</param>
        /// <param name="y">The second object of type File to compare.</param>
        /// <returns>
        /// true if the specified objects are equal; otherwise, false.
        /// </returns>
        public bool Equals(File x, File y)
        {
            // Two files are equal when their IDs match, so unsaved files sharing a default ID all
            // compare as equal. Null arguments throw.
            return x.ID == y.ID;
        }
        /// <summary>
        /// Returns a hash code for the specified object.
        /// </summary>
        /// <param name="file">The Object for which a hash code is to be returned.</param>
        /// <returns>A hash code for the specified object.</returns>
        public int GetHashCode(File file)
        {
            // Must stay consistent with Equals, which also uses only the ID.
            return file.ID.GetHashCode();
        }
        #endregion // Methods
    }
}
