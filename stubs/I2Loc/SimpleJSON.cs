// Stand-in for I2 Localization's SimpleJSON (I2.Loc.SimpleJSON): a JSON tree parsed with System.Text.Json and written back as JSON text.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.Json;

namespace I2.Loc.SimpleJSON
{
	public static class JSON
	{
		public static JSONNode Parse(string aJSON)
		{
			return JSONNode.Parse(aJSON);
		}
	}

	public class JSONNode
	{
		#region Tree
		public virtual JSONNode this[int aIndex] { get { return null; } set { } }
		public virtual JSONNode this[string aKey] { get { return null; } set { } }
		public virtual string Value { get { return string.Empty; } set { } }
		public virtual int Count { get { return 0; } }
		public virtual void Add(string aKey, JSONNode aItem) { }
		public virtual void Add(JSONNode aItem) { Add(string.Empty, aItem); }
		public virtual JSONNode Remove(string aKey) { return null; }
		public virtual IEnumerable<JSONNode> Childs { get { yield break; } }
		public virtual JSONBinaryTag Tag { get { return JSONBinaryTag.Value; } }
		public override string ToString() { return "JSONNode"; }
		#endregion

		#region Typed access
		public virtual int AsInt
		{
			get { int v; return int.TryParse(Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out v) ? v : 0; }
			set { Set(new JSONData(value)); }
		}
		public virtual float AsFloat
		{
			get { float v; return float.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out v) ? v : 0f; }
			set { Set(new JSONData(value)); }
		}
		public virtual double AsDouble
		{
			get { double v; return double.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out v) ? v : 0.0; }
			set { Set(new JSONData(value)); }
		}
		public virtual bool AsBool
		{
			get { bool v; return bool.TryParse(Value, out v) ? v : !string.IsNullOrEmpty(Value); }
			set { Set(new JSONData(value)); }
		}
		public virtual JSONArray AsArray { get { return this as JSONArray; } }
		public virtual JSONClass AsObject { get { return this as JSONClass; } }

		// A typed setter on a plain value replaces its text; on a missing member it creates the member.
		internal virtual void Set(JSONData aData) { Value = aData.Value; }
		#endregion

		#region Operators
		public static implicit operator JSONNode(string s) { return new JSONData(s); }
		public static implicit operator string(JSONNode d) { return (d == null) ? null : d.Value; }
		public static bool operator ==(JSONNode a, object b)
		{
			if (b == null && a is JSONLazyCreator)
				return true;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(JSONNode a, object b) { return !(a == b); }
		public override bool Equals(object obj) { return ReferenceEquals(this, obj); }
		public override int GetHashCode() { return base.GetHashCode(); }
		#endregion

		#region Parsing and writing
		/// <summary>
		/// Input is read with System.Text.Json, so malformed or non-standard text (unquoted keys or
		/// values, for example) throws a JsonException here, whereas SimpleJSON's own character
		/// parser takes unquoted tokens as plain string values.
		/// </summary>
		public static JSONNode Parse(string aJSON)
		{
			if (string.IsNullOrWhiteSpace(aJSON))
				return null;
			JsonDocumentOptions options = new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip };
			using (JsonDocument doc = JsonDocument.Parse(aJSON, options))
				return FromElement(doc.RootElement);
		}

		private static JSONNode FromElement(JsonElement e)
		{
			switch (e.ValueKind)
			{
				case JsonValueKind.Object:
					JSONClass c = new JSONClass();
					foreach (JsonProperty p in e.EnumerateObject())
						c.Add(p.Name, FromElement(p.Value));
					return c;
				case JsonValueKind.Array:
					JSONArray a = new JSONArray();
					foreach (JsonElement item in e.EnumerateArray())
						a.Add(FromElement(item));
					return a;
				case JsonValueKind.String:
					return new JSONData(e.GetString());
				case JsonValueKind.Number:
					string raw = e.GetRawText();
					return new JSONData(raw, raw.IndexOfAny(new[] { '.', 'e', 'E' }) < 0 ? JSONBinaryTag.IntValue : JSONBinaryTag.DoubleValue);
				case JsonValueKind.True:
				case JsonValueKind.False:
					return new JSONData(e.GetBoolean());
				default:
					return new JSONData(null, JSONBinaryTag.Value);
			}
		}

		internal static string Escape(string aText)
		{
			StringBuilder sb = new StringBuilder(aText.Length + 2);
			sb.Append('"');
			foreach (char ch in aText)
			{
				switch (ch)
				{
					case '\\': sb.Append("\\\\"); break;
					case '"': sb.Append("\\\""); break;
					case '\n': sb.Append("\\n"); break;
					case '\r': sb.Append("\\r"); break;
					case '\t': sb.Append("\\t"); break;
					case '\b': sb.Append("\\b"); break;
					case '\f': sb.Append("\\f"); break;
					default:
						if (ch < ' ')
							sb.Append("\\u").Append(((int)ch).ToString("x4"));
						else
							sb.Append(ch);
						break;
				}
			}
			return sb.Append('"').ToString();
		}
		#endregion
	}

	public class JSONArray : JSONNode, IEnumerable
	{
		private List<JSONNode> mList = new List<JSONNode>();

		public override JSONNode this[int aIndex]
		{
			get { return (aIndex < 0 || aIndex >= mList.Count) ? new JSONLazyCreator(this) : mList[aIndex]; }
			set
			{
				if (aIndex < 0 || aIndex >= mList.Count)
					mList.Add(value);
				else
					mList[aIndex] = value;
			}
		}
		public override JSONNode this[string aKey]
		{
			get { return new JSONLazyCreator(this); }
			set { mList.Add(value); }
		}
		public override int Count { get { return mList.Count; } }
		public override JSONBinaryTag Tag { get { return JSONBinaryTag.Array; } }
		public override void Add(string aKey, JSONNode aItem) { mList.Add(aItem); }
		public override IEnumerable<JSONNode> Childs { get { return mList; } }
		public IEnumerator GetEnumerator() { return mList.GetEnumerator(); }

		public override string ToString()
		{
			StringBuilder sb = new StringBuilder("[");
			for (int i = 0; i < mList.Count; i++)
				sb.Append(i > 0 ? "," : string.Empty).Append(mList[i] == null ? "null" : mList[i].ToString());
			return sb.Append(']').ToString();
		}
	}

	public class JSONClass : JSONNode, IEnumerable
	{
		private Dictionary<string, JSONNode> mDict = new Dictionary<string, JSONNode>();
		private List<string> mOrder = new List<string>();

		public override JSONNode this[string aKey]
		{
			get { JSONNode n; return mDict.TryGetValue(aKey, out n) ? n : new JSONLazyCreator(this, aKey); }
			set { Add(aKey, value); }
		}
		public override JSONNode this[int aIndex]
		{
			get { return (aIndex < 0 || aIndex >= mOrder.Count) ? null : mDict[mOrder[aIndex]]; }
			set { if (aIndex >= 0 && aIndex < mOrder.Count) mDict[mOrder[aIndex]] = value; }
		}
		public override int Count { get { return mDict.Count; } }
		public override JSONBinaryTag Tag { get { return JSONBinaryTag.Class; } }

		public override void Add(string aKey, JSONNode aItem)
		{
			if (string.IsNullOrEmpty(aKey))
				aKey = Guid.NewGuid().ToString();
			if (!mDict.ContainsKey(aKey))
				mOrder.Add(aKey);
			mDict[aKey] = aItem;
		}

		public override JSONNode Remove(string aKey)
		{
			JSONNode n;
			if (!mDict.TryGetValue(aKey, out n))
				return null;
			mDict.Remove(aKey);
			mOrder.Remove(aKey);
			return n;
		}

		public override IEnumerable<JSONNode> Childs { get { foreach (string k in mOrder) yield return mDict[k]; } }
		public IEnumerator GetEnumerator() { foreach (string k in mOrder) yield return new KeyValuePair<string, JSONNode>(k, mDict[k]); }

		public override string ToString()
		{
			StringBuilder sb = new StringBuilder("{");
			for (int i = 0; i < mOrder.Count; i++)
			{
				JSONNode n = mDict[mOrder[i]];
				sb.Append(i > 0 ? "," : string.Empty).Append(Escape(mOrder[i])).Append(':').Append(n == null ? "null" : n.ToString());
			}
			return sb.Append('}').ToString();
		}
	}

	public class JSONData : JSONNode
	{
		private string mData;
		private JSONBinaryTag mTag;

		public JSONData(string aData) : this(aData, JSONBinaryTag.Value) { }
		public JSONData(int aData) : this(aData.ToString(CultureInfo.InvariantCulture), JSONBinaryTag.IntValue) { }
		public JSONData(float aData) : this(aData.ToString("R", CultureInfo.InvariantCulture), JSONBinaryTag.FloatValue) { }
		public JSONData(double aData) : this(aData.ToString("R", CultureInfo.InvariantCulture), JSONBinaryTag.DoubleValue) { }
		public JSONData(bool aData) : this(aData ? "true" : "false", JSONBinaryTag.BoolValue) { }
		internal JSONData(string aData, JSONBinaryTag aTag) { mData = aData; mTag = aTag; }

		public override string Value { get { return mData; } set { mData = value; mTag = JSONBinaryTag.Value; } }
		public override JSONBinaryTag Tag { get { return mTag; } }
		internal override void Set(JSONData aData) { mData = aData.mData; mTag = aData.mTag; }

		/// <summary>
		/// Numbers and booleans are written unquoted here, according to their tag, whereas
		/// SimpleJSON's JSONData writes every value as a quoted, escaped string.
		/// </summary>
		public override string ToString()
		{
			if (mData == null)
				return "null";
			return mTag == JSONBinaryTag.Value ? Escape(mData) : mData;
		}
	}

	// What an indexer returns for a missing member: equal to null, and it becomes the member once something is written into it.
	internal class JSONLazyCreator : JSONNode
	{
		private JSONNode mNode;
		private string mKey;

		public JSONLazyCreator(JSONNode aNode) { mNode = aNode; }
		public JSONLazyCreator(JSONNode aNode, string aKey) { mNode = aNode; mKey = aKey; }

		private void Set(JSONNode aVal)
		{
			if (mKey == null)
				mNode.Add(aVal);
			else
				mNode.Add(mKey, aVal);
			mNode = null;
		}
		internal override void Set(JSONData aData) { Set((JSONNode)aData); }

		public override JSONNode this[int aIndex]
		{
			get { return new JSONLazyCreator(this); }
			set { JSONArray a = new JSONArray(); a.Add(value); Set(a); }
		}
		public override JSONNode this[string aKey]
		{
			get { return new JSONLazyCreator(this, aKey); }
			set { JSONClass c = new JSONClass(); c.Add(aKey, value); Set(c); }
		}
		public override void Add(string aKey, JSONNode aItem)
		{
			if (string.IsNullOrEmpty(aKey))
			{
				JSONArray a = new JSONArray();
				a.Add(aItem);
				Set(a);
				return;
			}
			JSONClass c = new JSONClass();
			c.Add(aKey, aItem);
			Set(c);
		}
		public override string Value { get { return null; } set { } }
		public override string ToString() { return string.Empty; }
		public override bool Equals(object obj) { return obj == null || ReferenceEquals(this, obj); }
		public override int GetHashCode() { return 0; }
	}
}
