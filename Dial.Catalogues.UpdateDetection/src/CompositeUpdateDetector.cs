/*
 * Sends each check and abort call on to a set of child detectors and merges their reports into one
 * event. Each child's report goes through a handler that marks that child once it reports true.
 * The combined event then fires with whether any child has been marked. Nothing in this class ever
 * clears a mark.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Dial.Catalogues.UpdateDetection
{
    /// <summary>
    /// Used to query whether an update is available.
    /// </summary>
    public class CompositeUpdateDetector : IUpdateDetector
    {
        private readonly Dictionary<IUpdateDetector, bool> _updateDetectors;

        public CompositeUpdateDetector(List<IUpdateDetector> updateDetectors)
        {
            // Every child starts unmarked; ToDictionary throws if the same detector instance
            // appears twice in the list.
            _updateDetectors = updateDetectors.ToDictionary(x => x, x => false);

            foreach (var detector in updateDetectors)
            {
                // Copying the loop variable gives each handler its own detector to pass on when
                // that child raises its event.
                var d = detector;
                detector.IsUpdateAvailable += b => ChildDetectorOnIsUpdateAvailable(d, b);
            }
        }

        public event Action<bool?> IsUpdateAvailable;

        private void ChildDetectorOnIsUpdateAvailable(IUpdateDetector detector, bool? isUpdateAvailable)
        {
            // A report of null or false leaves the child's mark unchanged but still raises the
            // combined event, so if child A reported true earlier and child B now reports false,
            // subscribers still get true.
            if (isUpdateAvailable.HasValue && isUpdateAvailable.Value)
            {
                _updateDetectors[detector] = true;
            }

            NotifyUpdateAvalilable();
        }

        private void NotifyUpdateAvalilable()
        {
            // With no subscribers the combined result is computed and raised nowhere.
            if (IsUpdateAvailable != null)
            {
                IsUpdateAvailable(_updateDetectors.Values.Any(x => x));
            }
        }

        /// <summary>
        /// Triggers a CheckForDatabase Update
        /// </summary>
        public void CheckForDatabaseUpdate()
        {
            foreach (var detector in _updateDetectors.Keys)
            {
                detector.CheckForDatabaseUpdate();
            }
        }

        /// <summary>
        /// Aborts the update check.
        /// </summary>
        public void AbortUpdateCheck()
        {
            foreach (var detector in _updateDetectors.Keys)
            {
                detector.AbortUpdateCheck();
            }
        }
    }
}
