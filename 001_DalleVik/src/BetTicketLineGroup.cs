/*
 * Holds the bet ticket lines of one match in an observable collection that also carries a header
 * for grouped lists. The constructor records the match, builds the header Name from the team names
 * and adds the lines in the order given. Name, ShortName and Match raise PropertyChanged through
 * the collection's own event when they change.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;

namespace DalleVik
{
	public class BetTicketLineGroup : ObservableCollection<BetTicketLine>
	{
		/// <summary>
		/// Hidden from the debugger, so only the properties show when a group is inspected.
		/// </summary>
		[DebuggerBrowsable (DebuggerBrowsableState.Never)]
		string name;

		[DebuggerBrowsable (DebuggerBrowsableState.Never)]
		string shortName;

		[DebuggerBrowsable (DebuggerBrowsableState.Never)]
		Match match;

		public BetTicketLineGroup ()
		{
		}

		public BetTicketLineGroup (Match match, IEnumerable<BetTicketLine> lines)
		{
			this.Match = match;
			// Puts the away team first, with both names upper-cased in the current culture: away
			// North and home South give NORTH @ SOUTH. A null match throws here, because the
			// constructor has no catch.
			Name = string.Format ("{0} @ {1}", match.AwayteamName.ToUpper() , match.HometeamName.ToUpper());

			foreach (BetTicketLine line in lines) {
				// Each Add raises CollectionChanged, and by this point Match and Name are already
				// set.
				Add (line);
			}
		}

		public string Name {
			get { return name; }
			set {
				// string.Equals is ordinal and handles null, so an unchanged value, including
				// null, raises nothing.
				if (string.Equals (name, value))
					return;
				name = value;
				OnPropertyChanged (new PropertyChangedEventArgs ("Name"));
			}
		}

		public string ShortName {
			get { return shortName; }
			set {
				if (string.Equals (shortName, value))
					return;
				shortName = value;
				OnPropertyChanged (new PropertyChangedEventArgs ("ShortName"));
			}
		}

		public Match Match {
			get { return match; }
			set {
				if (match == value)
					return;
				match = value;
				OnPropertyChanged (new PropertyChangedEventArgs ("Match"));
			}
		}
	}
}
