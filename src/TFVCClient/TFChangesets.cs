/*
 * Lets COM callers step through a sequence of changesets with a Reset, MoveNext and Current cycle.
 * Each element is wrapped only when it is asked for.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Microsoft.TeamFoundation.Client;
using Microsoft.TeamFoundation.VersionControl.Client;
using System.Collections;

namespace Interop.TFSVCClient
{
    [Guid("E83CBA24-3571-462f-AA6C-EDF81F57644D")]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    // Like other redundant services, this provides an enumerator to a set of TFChangesets
    public class TFChangesets:MarshalByRefObject
    {
        private IEnumerator changesets;

        /// <summary>
        /// The enumerator is taken once here, so every walk over the sequence goes through this
        /// single cursor.
        /// </summary>
        public TFChangesets(IEnumerable items)
        {
            changesets = items.GetEnumerator();
        }

        public void Reset()
        {
            changesets.Reset();
        }

        public bool MoveNext()
        {
            return changesets.MoveNext();
        }

        /// <summary>
        /// Valid only after MoveNext has returned true. An element that is not a Changeset becomes
        /// a wrapper around null.
        /// </summary>
        public TFChangeset Current()
        {
            return new TFChangeset(changesets.Current as Changeset);
        }
    }
}
