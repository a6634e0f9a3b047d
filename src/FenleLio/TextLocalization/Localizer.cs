using System;
using FenleLio.Singletons;

namespace FenleLio.TextLocalization {
	/// <summary>
	/// The game's string tables (asset Resources/Localizer): the main table and the matchmaking
	/// hints, rows of id and English text. An id that is not in the table comes back as itself.
	/// </summary>
	public class Localizer : SingletonAsset<Localizer> {
		[Serializable]
		public class Row {
			public string Localizerid;
			public string English;
		}

		[Serializable]
		public class Table {
			public Row[] dataArray;
		}

		public Table sfInfo;
		public Table sfHintsInfo;

		/// <summary>
		/// The text for id in the table of that type (None reads the main table), with {0}, {1} ...
		/// filled from args.
		/// </summary>
		public static string GetString(string id, TextType type = TextType.SwipeFighters, params string[] args) {
			Table table = type == TextType.Hints ? Instance.sfHintsInfo : Instance.sfInfo;
			string text = id;
			foreach(Row row in table.dataArray) {
				if(row.Localizerid == id) {
					text = row.English;
					break;
				}
			}
			if(args != null && args.Length > 0) {
				text = string.Format(text, args);
			}
			return text;
		}
	}
}
