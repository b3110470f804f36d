using UnityEngine;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

/// <summary>
/// Reads the dialogue files of the stories. A file is CSV: a header row, then one line per
/// dialogue line with the columns
/// role, direction, animation, endAnimation, interaction, filePath, text, delay, soundEffects.
/// Cells may be quoted ("a, b" and "say ""hi"""); missing or empty cells are string.Empty;
/// soundEffects is "path:delay;path:delay".
/// </summary>
public class SoundTimeLinePlayer : MonoBehaviour
{
	static SoundTimeLinePlayer m_instance;

	public static SoundTimeLinePlayer Instance {
		get {
			if (m_instance == null) {
				GameObject go = new GameObject ("SoundTimeLinePlayer");
				DontDestroyOnLoad (go);
				m_instance = go.AddComponent<SoundTimeLinePlayer> ();
			}
			return m_instance;
		}
	}

	[Serializable]
	public class SoundEffectData
	{
		public string path = string.Empty;
		public float delay;
	}

	[Serializable]
	public class TimeLineData
	{
		public string role = string.Empty;
		/// <summary>
		/// "Left", "Right", "None" or empty.
		/// </summary>
		public string direction = string.Empty;
		public string animation = string.Empty;
		public string endAnimation = string.Empty;
		/// <summary>
		/// Name of the scene object to tap before the story goes on, or empty.
		/// </summary>
		public string interaction = string.Empty;
		/// <summary>
		/// Resources path of the voice line.
		/// </summary>
		public string filePath = string.Empty;
		public string text = string.Empty;
		public float delay;
		public List<SoundEffectData> soundEffects = new List<SoundEffectData> ();
	}

	public IEnumerable<TimeLineData> ReadVoiceData (string csvText)
	{
		List<TimeLineData> datas = new List<TimeLineData> ();

		string[] lines = csvText.TrimStart ('\uFEFF').Split ('\n');
		bool header = true;
		for (int i = 0; i < lines.Length; i++) {
			string line = lines [i].TrimEnd ('\r');
			if (line.Trim ().Length == 0)
				continue;
			if (header) {
				header = false;
				continue;
			}
			List<string> cells = SplitLine (line);
			// Rows of empty cells, as spreadsheets write them, are no dialogue.
			if (cells.TrueForAll (c => c.Length == 0))
				continue;

			TimeLineData data = new TimeLineData ();
			data.role = Cell (cells, 0);
			data.direction = Cell (cells, 1);
			data.animation = Cell (cells, 2);
			data.endAnimation = Cell (cells, 3);
			data.interaction = Cell (cells, 4);
			data.filePath = Cell (cells, 5);
			data.text = Cell (cells, 6);
			data.delay = ParseFloat (Cell (cells, 7));
			data.soundEffects = ParseSoundEffects (Cell (cells, 8));
			datas.Add (data);
		}
		return datas;
	}

	static string Cell (List<string> cells, int index)
	{
		return index < cells.Count ? cells [index] : string.Empty;
	}

	static List<string> SplitLine (string line)
	{
		List<string> cells = new List<string> ();
		StringBuilder cell = new StringBuilder ();
		bool quoted = false;
		bool wasQuoted = false;
		for (int i = 0; i < line.Length; i++) {
			char c = line [i];
			if (quoted) {
				if (c == '"') {
					if (i + 1 < line.Length && line [i + 1] == '"') {
						cell.Append ('"');
						i++;
					} else {
						quoted = false;
					}
				} else {
					cell.Append (c);
				}
			} else if (c == ',') {
				cells.Add (wasQuoted ? cell.ToString () : cell.ToString ().Trim ());
				cell.Length = 0;
				wasQuoted = false;
			} else if (c == '"' && !wasQuoted && cell.ToString ().Trim ().Length == 0) {
				// A quote opens a quoted cell only at the start of the cell.
				cell.Length = 0;
				quoted = true;
				wasQuoted = true;
			} else if (wasQuoted) {
				// Spaces between a closing quote and the comma are dropped.
				if (!char.IsWhiteSpace (c))
					cell.Append (c);
			} else {
				cell.Append (c);
			}
		}
		cells.Add (wasQuoted ? cell.ToString () : cell.ToString ().Trim ());
		return cells;
	}

	static float ParseFloat (string value)
	{
		float result;
		float.TryParse (value, NumberStyles.Float, CultureInfo.InvariantCulture, out result);
		return result;
	}

	static List<SoundEffectData> ParseSoundEffects (string value)
	{
		List<SoundEffectData> effects = new List<SoundEffectData> ();
		foreach (string part in value.Split (';')) {
			string item = part.Trim ();
			if (item.Length == 0)
				continue;
			SoundEffectData effect = new SoundEffectData ();
			int colon = item.LastIndexOf (':');
			effect.path = colon > 0 ? item.Substring (0, colon).Trim () : item;
			if (colon > 0)
				effect.delay = ParseFloat (item.Substring (colon + 1));
			effects.Add (effect);
		}
		return effects;
	}
}
