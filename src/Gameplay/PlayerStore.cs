using System.Collections;
using App.Core;
using App.Dialogs;
using App.Localization;
using Core;
using Game;
using Network;

namespace Gameplay
{
	public class PlayerStore : BaseScreen
	{
		public static PlayerStore glm;

		public TextureImage CurrencyIcon;

		public int gok;

		public ObjectList gmb = new ObjectList();

		public bool gof;

		public bool gog;

		public sbyte[] goh = new sbyte[0];

		public int goj;

		public string[] gmn = new string[0];

		public short[] gmo = new short[0];

		public string[] gox = new string[3];

		public string[] gma;

		public ObjectList gme = new ObjectList();

		public int gpc;

		public short gpd = -1;

		public sbyte Mode;

		public short[] Values = new short[0];

		public ObjectList Entries = new ObjectList();

		public int FirstValue;

		public int SecondValue;

		public string Caption = StringResources.GetString5();

		public string Notice = StringResources.GetString5();

		public ObjectList Lines = new ObjectList();

		public static PlayerStore grm()
		{
			if (glm == null)
			{
				glm = new PlayerStore();
			}
			return glm;
		}

		public static PlayerStore GetInstance()
		{
			return grm();
		}

		public PlayerStore()
		{
			CurrencyIcon = TextureImage.LoadResource(StringTable.GetDefaultLabel() + StringResources.CoinPath());
			ItemLeft = new DrawCommand(StringTable.Text215, new CloseAction());
		}

		public TextureImage BadgeIcon
		{
			get
			{
				return HudRenderer.NotifyBadgeTexture;
			}
		}

		public void grq(short[] values)
		{
			Values = values;
			Lines = new ObjectList();
			for (int i = 0; i < values.Length; i++)
			{
				Lines.Add(string.Concat(values[i]));
			}
		}

		public void grq(sbyte mode)
		{
			Mode = mode;
		}

		public void grq(int id, string name, short icon, string title, string status, int memberCount, int memberLimit, int score, string text)
		{
			gok = id;
			Caption = name;
			Lines = new ObjectList();
			Lines.Add(title);
			Lines.Add(status);
			Lines.Add(memberCount + StringResources.CountSeparator() + memberLimit);
			Lines.Add(string.Concat(score));
			Lines.Add(text);
			for (int i = 0; i < gmb.GetCount(); i++)
			{
				Lines.Add(((oj)gmb.GetAt(i)).Name);
			}
		}

		public void grq(int id, string name, short icon, string title, string status, int memberCount, int memberLimit, int score, string text, long firstValue, long secondValue)
		{
			grq(id, name, icon, title, status, memberCount, memberLimit, score, text);
			Lines.Add(firstValue + StringResources.CountSeparator() + secondValue);
		}

		public void grq(ObjectList entries, byte kind, string caption)
		{
			Entries = entries;
			Mode = (sbyte)kind;
			Caption = caption;
			Lines = new ObjectList();
			for (int i = 0; i < entries.GetCount(); i++)
			{
				Lines.Add(((pg)entries.GetAt(i)).gvn);
			}
		}

		public void grq(string caption, int[] ids, string[] names, string footer)
		{
			Caption = caption;
			Lines = new ObjectList();
			for (int i = 0; i < names.Length; i++)
			{
				Lines.Add(names[i]);
			}
			Notice = footer;
			Show();
		}

		public void grq(int id, string text, bool accepted)
		{
			Notice = text;
		}

		public void grq(ObjectList entries)
		{
			Entries = entries;
			Lines = new ObjectList();
			for (int i = 0; i < entries.GetCount(); i++)
			{
				Lines.Add(((pa)entries.GetAt(i)).gug);
			}
		}

		public void grr(ObjectList entries)
		{
			Entries = entries;
			Lines = new ObjectList();
			for (int i = 0; i < entries.GetCount(); i++)
			{
				ox entry = (ox)entries.GetAt(i);
				Lines.Add(entry.gtq + StringResources.GetString78() + entry.gtr);
			}
		}

		public void grr(int first, int second)
		{
			FirstValue = first;
			SecondValue = second;
		}

		public void grr(short id)
		{
			if (gpd == id)
			{
				gpd = -1;
			}
		}

		public bool gru(int memberId)
		{
			for (int i = 0; i < gmb.GetCount(); i++)
			{
				if (((oj)gmb.GetAt(i)).Id == memberId)
				{
					return true;
				}
			}
			return false;
		}

		public void grv(short id)
		{
			gpd = id;
		}

		public void grw(string text)
		{
			Notice = text;
		}

		public void ShowWorld()
		{
			MainScene.GetInstance().Show();
		}

		public override void Update2()
		{
		}

		public override void Draw(GuiPainter painter)
		{
			GameScreen.BeginFixedTransform(painter);
			Fonts.Default.DrawText(painter, Caption, (float)(GameScreen.ScreenWidth / 2), 30f, 2);
			for (int i = 0; i < Lines.GetCount(); i++)
			{
				Fonts.Default.DrawText(painter, (string)Lines.GetAt(i), 20f, (float)(50 + i * Fonts.Default.GetLineHeight()), 0);
			}
			Fonts.Default.DrawText(painter, Notice, (float)(GameScreen.ScreenWidth / 2), (float)(GameScreen.ScreenHeight - 40), 2);
			base.Draw(painter);
		}

		private class CloseAction : IResettable
		{
			public void Execute()
			{
				MainScene.GetInstance().Show();
			}
		}

		public class oj
		{
			public int Id;

			public string Name;

			public byte Role;

			public long Contribution;

			public long FirstTime;

			public long SecondTime;

			public bool FirstFlag;

			public bool SecondFlag;

			public oj(int id, string name, byte role, long contribution, long firstTime, long secondTime, bool firstFlag, bool secondFlag)
			{
				Id = id;
				Name = name;
				Role = role;
				Contribution = contribution;
				FirstTime = firstTime;
				SecondTime = secondTime;
				FirstFlag = firstFlag;
				SecondFlag = secondFlag;
			}

			public static void gsx(ObjectList members)
			{
				for (int i = 0; i < members.GetCount(); i++)
				{
					for (int j = i + 1; j < members.GetCount(); j++)
					{
						oj first = (oj)members.GetAt(i);
						oj second = (oj)members.GetAt(j);
						if (second.Role < first.Role || (second.Role == first.Role && second.Contribution > first.Contribution))
						{
							members.SetAt(second, i);
							members.SetAt(first, j);
						}
					}
				}
			}
		}

		public class pg
		{
			public int gvm;

			public string gvn;

			public string gvo;

			public string gvp;

			public short gvr;

			public long gvs;

			public long gvt;

			public int gvu;

			public int gvv;
		}

		public class ox
		{
			public int gtp;

			public string gtq;

			public string gtr;

			public void gtv(string text)
			{
				gtr = text;
			}
		}

		public class pa
		{
			public static Hashtable Results = new Hashtable();

			public string gug;

			public int Id;

			public int Kind;

			public int FirstValue;

			public int SecondValue;

			public sbyte State;

			public ObjectList Rows = new ObjectList();

			public void guq(string name, int third, int second, int first, int fourth)
			{
				Rows.Add(new object[] { name, first, second, third, fourth });
			}

			public static void guq(int id, int kind, int firstValue, int secondValue, ObjectList rows, sbyte state)
			{
				pa result = new pa();
				result.Id = id;
				result.Kind = kind;
				result.FirstValue = firstValue;
				result.SecondValue = secondValue;
				result.Rows = rows;
				result.State = state;
				Results[id] = result;
			}

			public static void guq(int id)
			{
				pa result = (pa)Results[id];
				PlayerStore store = grm();
				store.Lines = new ObjectList();
				if (result != null)
				{
					for (int i = 0; i < result.Rows.GetCount(); i++)
					{
						string[][] table = (string[][])result.Rows.GetAt(i);
						for (int j = 0; j < table.Length; j++)
						{
							store.Lines.Add(table[j][0] + StringResources.GetString78() + table[j][1]);
						}
					}
				}
			}
		}

		public class ph
		{
			private static ph instance;

			public ObjectList Entries = new ObjectList();

			public static ph GetInstance()
			{
				if (instance == null)
				{
					instance = new ph();
				}
				return instance;
			}

			public void AddEntry(short id, long firstValue, long secondValue, long thirdValue, int amount)
			{
				Entries.Add(new long[] { id, firstValue, secondValue, thirdValue, amount });
			}

			public void ShowEntries()
			{
				PlayerStore store = grm();
				store.Lines = new ObjectList();
				for (int i = 0; i < Entries.GetCount(); i++)
				{
					long[] entry = (long[])Entries.GetAt(i);
					store.Lines.Add(entry[0] + StringResources.GetString78() + entry[4]);
				}
				Entries = new ObjectList();
				store.Show();
			}
		}
	}
}
