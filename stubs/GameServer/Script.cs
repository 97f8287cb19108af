// Stand-in for the game's server: the script it answers from. The server knows nothing of the game beyond the frame
// format; every message it sends is written here, field by field. One rule a line; '#' starts a comment (outside quotes).
//
//   key 7 42 99                     the key sent in plain text in answer to -27 (1 to 127 bytes; "key 0" = no XOR)
//   long -69 -44 -51 79             codes whose frames the server writes with a 4-byte length (these are the default)
//   log -47 byte int utf int        how to show a client message's payload in the log (the types cover the payload
//                                   from its start; the rest is shown in hex)
//   on -41 reply -41 byte 0 short 1 when -41 comes, answer with one -41 frame made of these fields
//   on -33 0 3 98 97 100 only -33 byte 0 utf "No"   answer as 'reply' does, and send none of the 'after' lines
//   on -1 8 again reply 80 byte 21  the same, but only when this connection has had a -1 before
//   on 127 0 while 127 0 reply ...  the same, but only while the last 127 this connection was sent starts 0 (also 'after')
//   after -33 push 12 int 1         after -33 (and its reply) send this message too; several 'after' lines send several
//   after -33 broadcast 5 byte 1    the same, but to every open connection
//   after 45 wait 2000 push 79 ...  the same, this many milliseconds later (as a server's timer would)
//   get /servers file servers.txt   a plain HTTP GET of this path on the game's port answers these fields' bytes
//   include town.txt                the rules of another script (path relative to this one), as if written here
//   ... \                           a line ending in a backslash goes on on the next line
//
// A code may be followed by byte values the payload must start with: "on -51 27 3 reply ..." answers only -51 messages
// whose payload starts 27, 3 (the same goes for 'log' and 'after'). For one message the matching 'on' line with the
// longest prefix answers (the first of them in file order), then every matching 'after' line sends, in file order.
// Fields: byte N, short N, int N, long N, bool true|false, utf "text" (a [u16 length][UTF-8] string; a bare word needs no
// quotes; \" \\ \n \t inside quotes), bytes HEX (raw bytes, e.g. bytes 0aff00), file PATH (a file's bytes, the path
// relative to the script). Numbers are decimal or 0x hex.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace GameServer
{
	public enum FieldType { Byte, Short, Int, Long, Bool, Utf, Bytes }

	public class Field
	{
		public FieldType Type;
		public long Number;
		public string Text;
		public byte[] Raw;

		public void WriteTo(List<byte> output)
		{
			switch (Type)
			{
			case FieldType.Byte:
			case FieldType.Bool:
				output.Add((byte)Number);
				break;
			case FieldType.Short:
				WriteBigEndian(output, Number, 2);
				break;
			case FieldType.Int:
				WriteBigEndian(output, Number, 4);
				break;
			case FieldType.Long:
				WriteBigEndian(output, Number, 8);
				break;
			case FieldType.Utf:
				byte[] text = Encoding.UTF8.GetBytes(Text);
				WriteBigEndian(output, text.Length, 2);
				output.AddRange(text);
				break;
			case FieldType.Bytes:
				output.AddRange(Raw);
				break;
			}
		}

		private static void WriteBigEndian(List<byte> output, long value, int size)
		{
			for (int shift = (size - 1) * 8; shift >= 0; shift -= 8)
			{
				output.Add((byte)(value >> shift));
			}
		}
	}

	public class Message
	{
		public sbyte Code;
		public List<Field> Fields = new List<Field>();

		public byte[] Payload()
		{
			List<byte> output = new List<byte>();
			foreach (Field field in Fields)
			{
				field.WriteTo(output);
			}
			return output.ToArray();
		}
	}

	public class Rule
	{
		public string Kind;
		public sbyte Code;
		public sbyte[] Prefix;
		public Message Message;
		public List<FieldType> Types;
		public bool Broadcast;
		public bool Alone;
		public string Path;
		public bool Again;
		public int Delay;
		public int Line;
		public Rule While;

		public bool Holds(IDictionary<sbyte, byte[]> sent)
		{
			return While == null || sent.TryGetValue(While.Code, out byte[] payload) && While.Matches(While.Code, payload);
		}

		public bool Matches(sbyte code, byte[] payload)
		{
			if (code != Code || payload.Length < Prefix.Length)
			{
				return false;
			}
			for (int index = 0; index < Prefix.Length; index++)
			{
				if ((sbyte)payload[index] != Prefix[index])
				{
					return false;
				}
			}
			return true;
		}
	}

	public class Script
	{
		public byte[] Key = new byte[] { 7, 42, 99 };
		public HashSet<sbyte> LongCodes = new HashSet<sbyte> { -69, -44, -51, 79 };
		public List<Rule> Rules = new List<Rule>();
		public string Path;

		public Rule FindReply(sbyte code, byte[] payload, bool again, IDictionary<sbyte, byte[]> sent)
		{
			Rule found = null;
			foreach (Rule rule in Rules)
			{
				if (rule.Kind == "on" && rule.Matches(code, payload) && (again || !rule.Again) && rule.Holds(sent) && (found == null || rule.Prefix.Length > found.Prefix.Length))
				{
					found = rule;
				}
			}
			return found;
		}

		public List<Rule> FindPushes(sbyte code, byte[] payload, IDictionary<sbyte, byte[]> sent)
		{
			List<Rule> found = new List<Rule>();
			foreach (Rule rule in Rules)
			{
				if (rule.Kind == "after" && rule.Matches(code, payload) && rule.Holds(sent))
				{
					found.Add(rule);
				}
			}
			return found;
		}

		public Rule FindGet(string path)
		{
			return Rules.Find(rule => rule.Kind == "get" && rule.Path == path);
		}

		public Rule FindLog(sbyte code, byte[] payload)
		{
			foreach (Rule rule in Rules)
			{
				if (rule.Kind == "log" && rule.Matches(code, payload))
				{
					return rule;
				}
			}
			return null;
		}

		public static Script Load(string path)
		{
			Script script = new Script();
			script.Path = path;
			string folder = System.IO.Path.GetDirectoryName(System.IO.Path.GetFullPath(path));
			string[] lines = File.ReadAllLines(path);
			bool longCodesSet = false;
			for (int number = 1; number <= lines.Length; number++)
			{
				string text = lines[number - 1];
				while (text.EndsWith("\\") && number < lines.Length)
				{
					text = text.Substring(0, text.Length - 1) + " " + lines[number++];
				}
				List<Token> tokens = Tokenize(text, number);
				if (tokens.Count == 0)
				{
					continue;
				}
				string word = tokens[0].Text;
				int position = 1;
				switch (word)
				{
				case "key":
					List<byte> key = new List<byte>();
					while (position < tokens.Count)
					{
						key.Add((byte)ParseNumber(tokens[position++], -128, 255, number));
					}
					if (key.Count < 1 || key.Count > 127)
					{
						throw new FormatException("line " + number + ": a key has 1 to 127 bytes");
					}
					script.Key = key.ToArray();
					break;
				case "long":
					if (!longCodesSet)
					{
						script.LongCodes.Clear();
						longCodesSet = true;
					}
					while (position < tokens.Count)
					{
						script.LongCodes.Add((sbyte)ParseNumber(tokens[position++], -128, 127, number));
					}
					break;
				case "on":
				case "after":
				case "log":
					Rule rule = new Rule();
					rule.Kind = word;
					rule.Line = number;
					rule.Code = (sbyte)ParseNumber(Expect(tokens, position++, number), -128, 127, number);
					rule.Prefix = ParsePrefix(tokens, ref position, number);
					if (word != "log" && position < tokens.Count && !tokens[position].Quoted && tokens[position].Text == "while")
					{
						position++;
						rule.While = new Rule();
						rule.While.Code = (sbyte)ParseNumber(Expect(tokens, position++, number), -128, 127, number);
						rule.While.Prefix = ParsePrefix(tokens, ref position, number);
					}
					if (word == "log")
					{
						rule.Types = new List<FieldType>();
						while (position < tokens.Count)
						{
							rule.Types.Add(ParseType(tokens[position++], number));
						}
					}
					else
					{
						rule.Again = word == "on" && !tokens[position].Quoted && tokens[position].Text == "again" && position++ > 0;
						string verb = Expect(tokens, position++, number).Text;
						if (word == "after" && verb == "wait")
						{
							rule.Delay = (int)ParseNumber(Expect(tokens, position++, number), 0, 600000, number);
							verb = Expect(tokens, position++, number).Text;
						}
						if (word == "on" && verb != "reply" && verb != "only" || word == "after" && verb != "push" && verb != "broadcast")
						{
							throw new FormatException("line " + number + ": '" + word + " CODE' is followed by " + (word == "on" ? "'reply'" : "'push' or 'broadcast'"));
						}
						rule.Message = new Message();
						rule.Message.Code = (sbyte)ParseNumber(Expect(tokens, position++, number), -128, 127, number);
						while (position < tokens.Count)
						{
							rule.Message.Fields.Add(ParseField(tokens, ref position, folder, number));
						}
						rule.Broadcast = verb == "broadcast";
						rule.Alone = verb == "only";
					}
					script.Rules.Add(rule);
					break;
				case "get":
					Rule get = new Rule();
					get.Kind = word;
					get.Line = number;
					get.Path = Expect(tokens, position++, number).Text;
					get.Message = new Message();
					while (position < tokens.Count)
					{
						get.Message.Fields.Add(ParseField(tokens, ref position, folder, number));
					}
					script.Rules.Add(get);
					break;
				case "include":
					script.Rules.AddRange(Load(System.IO.Path.Combine(folder, Expect(tokens, position, number).Text)).Rules);
					break;
				default:
					throw new FormatException("line " + number + ": unknown rule '" + word + "' (key, long, log, on, after, get, include)");
				}
			}
			return script;
		}

		private static sbyte[] ParsePrefix(List<Token> tokens, ref int position, int number)
		{
			List<sbyte> prefix = new List<sbyte>();
			while (position < tokens.Count && !tokens[position].Quoted && IsNumber(tokens[position].Text))
			{
				prefix.Add((sbyte)ParseNumber(tokens[position++], -128, 255, number));
			}
			return prefix.ToArray();
		}

		private static Field ParseField(List<Token> tokens, ref int position, string folder, int number)
		{
			Token typeToken = tokens[position++];
			Token value = Expect(tokens, position++, number);
			Field field = new Field();
			switch (typeToken.Text)
			{
			case "byte":
				field.Type = FieldType.Byte;
				field.Number = ParseNumber(value, -128, 255, number);
				break;
			case "short":
				field.Type = FieldType.Short;
				field.Number = ParseNumber(value, -32768, 65535, number);
				break;
			case "int":
				field.Type = FieldType.Int;
				field.Number = ParseNumber(value, int.MinValue, uint.MaxValue, number);
				break;
			case "long":
				field.Type = FieldType.Long;
				field.Number = ParseNumber(value, long.MinValue, long.MaxValue, number);
				break;
			case "bool":
				field.Type = FieldType.Bool;
				if (value.Text == "true" || value.Text == "1")
				{
					field.Number = 1;
				}
				else if (value.Text != "false" && value.Text != "0")
				{
					throw new FormatException("line " + number + ": bool is true or false, not '" + value.Text + "'");
				}
				break;
			case "utf":
				field.Type = FieldType.Utf;
				field.Text = value.Text;
				break;
			case "bytes":
				field.Type = FieldType.Bytes;
				field.Raw = ParseHex(value.Text, number);
				break;
			case "file":
				field.Type = FieldType.Bytes;
				field.Raw = File.ReadAllBytes(System.IO.Path.Combine(folder, value.Text));
				field.Text = value.Text;
				break;
			default:
				throw new FormatException("line " + number + ": unknown field type '" + typeToken.Text + "' (byte, short, int, long, bool, utf, bytes, file)");
			}
			return field;
		}

		private static FieldType ParseType(Token token, int number)
		{
			switch (token.Text)
			{
			case "byte": return FieldType.Byte;
			case "short": return FieldType.Short;
			case "int": return FieldType.Int;
			case "long": return FieldType.Long;
			case "bool": return FieldType.Bool;
			case "utf": return FieldType.Utf;
			case "bytes": return FieldType.Bytes;
			}
			throw new FormatException("line " + number + ": unknown field type '" + token.Text + "' (byte, short, int, long, bool, utf, bytes)");
		}

		private static Token Expect(List<Token> tokens, int position, int number)
		{
			if (position >= tokens.Count)
			{
				throw new FormatException("line " + number + ": the line ends too early");
			}
			return tokens[position];
		}

		private static bool IsNumber(string text)
		{
			return long.TryParse(text, out _) || text.StartsWith("0x") && text.Length > 2 || text.StartsWith("-0x") && text.Length > 3;
		}

		private static long ParseNumber(Token token, long min, decimal max, int number)
		{
			string text = token.Text;
			long value;
			bool negative = text.StartsWith("-0x");
			bool parsed;
			if (text.StartsWith("0x") || negative)
			{
				ulong hex;
				parsed = ulong.TryParse(text.Substring(negative ? 3 : 2), System.Globalization.NumberStyles.HexNumber, null, out hex);
				value = negative ? -(long)hex : (long)hex;
			}
			else
			{
				parsed = long.TryParse(text, out value);
			}
			if (!parsed || value < min || value > max)
			{
				throw new FormatException("line " + number + ": '" + text + "' is not a number from " + min + " to " + max);
			}
			return value;
		}

		private static byte[] ParseHex(string text, int number)
		{
			if (text.Length % 2 != 0)
			{
				throw new FormatException("line " + number + ": 'bytes' takes hex digits in pairs");
			}
			try
			{
				return Convert.FromHexString(text);
			}
			catch (FormatException)
			{
				throw new FormatException("line " + number + ": '" + text + "' is not hex");
			}
		}

		private class Token
		{
			public string Text;
			public bool Quoted;
		}

		private static List<Token> Tokenize(string line, int number)
		{
			List<Token> tokens = new List<Token>();
			int index = 0;
			while (index < line.Length)
			{
				char c = line[index];
				if (char.IsWhiteSpace(c))
				{
					index++;
				}
				else if (c == '#')
				{
					break;
				}
				else if (c == '"')
				{
					StringBuilder text = new StringBuilder();
					index++;
					while (true)
					{
						if (index >= line.Length)
						{
							throw new FormatException("line " + number + ": a quote is not closed");
						}
						c = line[index++];
						if (c == '"')
						{
							break;
						}
						if (c == '\\' && index < line.Length)
						{
							c = line[index++];
							c = c == 'n' ? '\n' : c == 't' ? '\t' : c;
						}
						text.Append(c);
					}
					tokens.Add(new Token { Text = text.ToString(), Quoted = true });
				}
				else
				{
					int start = index;
					while (index < line.Length && !char.IsWhiteSpace(line[index]))
					{
						index++;
					}
					tokens.Add(new Token { Text = line.Substring(start, index - start) });
				}
			}
			return tokens;
		}

		// Shows a payload as the 'log' rule for its code says (what is left over in hex), or all of it in hex.
		public string Describe(sbyte code, byte[] payload)
		{
			Rule rule = FindLog(code, payload);
			if (rule == null)
			{
				return Hex(payload, 0);
			}
			StringBuilder text = new StringBuilder();
			int position = 0;
			foreach (FieldType type in rule.Types)
			{
				if (text.Length > 0)
				{
					text.Append(", ");
				}
				int size = type == FieldType.Byte || type == FieldType.Bool ? 1 : type == FieldType.Short ? 2 : type == FieldType.Int ? 4 : type == FieldType.Long ? 8 : 0;
				if (type == FieldType.Utf && position + 2 <= payload.Length)
				{
					size = 2 + (payload[position] << 8 | payload[position + 1]);
				}
				if (type == FieldType.Bytes)
				{
					size = payload.Length - position;
				}
				if (position + size > payload.Length || type == FieldType.Utf && position + 2 > payload.Length)
				{
					text.Append("(payload ends before " + type.ToString().ToLower() + ")");
					return text.ToString() + (position < payload.Length ? " | rest " + Hex(payload, position) : "");
				}
				switch (type)
				{
				case FieldType.Byte:
					text.Append("byte " + (sbyte)payload[position]);
					break;
				case FieldType.Bool:
					text.Append("bool " + ((sbyte)payload[position] > 0 ? "true" : "false"));
					break;
				case FieldType.Short:
					text.Append("short " + (short)(payload[position] << 8 | payload[position + 1]));
					break;
				case FieldType.Int:
				case FieldType.Long:
					long value = 0;
					for (int index = 0; index < size; index++)
					{
						value = value << 8 | payload[position + index];
					}
					text.Append(type == FieldType.Int ? "int " + (int)value : "long " + value);
					break;
				case FieldType.Utf:
					text.Append("utf \"" + Encoding.UTF8.GetString(payload, position + 2, size - 2).Replace("\\", "\\\\").Replace("\"", "\\\"").Replace("\n", "\\n") + "\"");
					break;
				case FieldType.Bytes:
					text.Append("bytes " + Hex(payload, position));
					break;
				}
				position += size;
			}
			if (position < payload.Length)
			{
				text.Append(" | rest " + Hex(payload, position));
			}
			return text.ToString();
		}

		public static string Hex(byte[] data, int start)
		{
			const int shown = 256;
			int count = Math.Min(data.Length - start, shown);
			string text = count > 0 ? Convert.ToHexString(data, start, count).ToLowerInvariant() : "-";
			return data.Length - start > shown ? text + "... (" + (data.Length - start) + " bytes)" : text;
		}
	}
}
