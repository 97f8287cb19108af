/*
 * Builds outgoing client commands and routes them to the network sessions. Each public method
 * creates a Packet with a fixed signed command code, writes its arguments into the packet's buffer
 * in a fixed order, and passes it to Send, which queues it through Dispatch and then calls Flush
 * on it. Dispatch chooses the queue from the code alone: some codes go to Main.sessionData, some
 * go to both sessions, and all other codes go to Main.sessionGame. Several methods that build code
 * -51 packets skip Send and hand the packet to LoadingScreen.HandleAnswer instead. One shared
 * instance is reached through GetInstance, and the class keeps no other state.
 */
using UnityEngine;

namespace Network
{
public class PacketSender4
{
/// <summary>
/// The shared instance. It stays null until the first GetInstance call.
/// </summary>
protected static PacketSender4 instance;

/// <summary>
/// Creates the instance on the first call and returns that same object on every later call.
/// </summary>
public static PacketSender4 GetInstance()
{
if (instance == null)
{
instance = new PacketSender4();
} 
return instance;
} 

/// <summary>
/// Every packet sent through this class passes here: it is first queued by code, then flushed.
/// </summary>
public void Send(Packet packet)
{
Dispatch(packet);
// Flush runs only after Dispatch has queued the packet. If Dispatch throws, Flush is not reached.
packet.Flush();
} 

/// <summary>
/// Routing depends only on packet.Code. For example, code -108 goes to the data session only, -86
/// goes to both, and 24 matches neither list, so it goes to the game session.
/// </summary>
private static void Dispatch(Packet packet)
{
// These codes go to the data session only. -51, -108 and -109 are built by the progress and item
// methods further down.
if (packet.Code == -41 || packet.Code == -44 || packet.Code == -45 || packet.Code == -46 || packet.Code == -51 || packet.Code == -80 || packet.Code == -108 || packet.Code == -109)
{
Main.sessionData.Enqueue(packet);
}
else if (packet.Code == -27 || packet.Code == -1 || packet.Code == -47 || packet.Code == -79 || packet.Code == -86)
{
// The data session is enqueued first, then the game session. The codes in this branch include -1,
// -47, -79 and -86, which covers every packet SendClientInfo sends.
Main.sessionData.Enqueue(packet);
Main.sessionGame.Enqueue(packet);
}
else
{
// Any code not listed above, including every positive code, ends up here.
Main.sessionGame.Enqueue(packet);
} 
} 

public void SendInitialHandshake()
{
// The -55 packet is built and sent only when ReelGame.pendingSpins is exactly zero. Otherwise the
// call does nothing.
if (Game.Screens.ReelGame.pendingSpins == 0)
{
Packet pbCmd = new Packet(-55);
try
{
// The packet carries no payload. The code alone is the whole message.
Send(pbCmd);
}
catch (System.IO.IOException)
{
} 
} 
} 

/// <summary>
/// Layout for code 16: two sbytes, then the bool through Put. An IOException leaves the packet
/// unsent and is not reported to the caller.
/// </summary>
public void SendSbytePairBool(sbyte first, sbyte second, bool flag)
{
Packet _pbCmd = new Packet(16);
try
{
_pbCmd.GetBuffer().Write(first);
_pbCmd.GetBuffer().Write(second);
_pbCmd.GetBuffer().Put(flag);
Send(_pbCmd);
}
catch (System.IO.IOException)
{
} 
} 

/// <summary>
/// Same field layout as SendSbytePairIntAlt, but sent under code 29 instead of 11.
/// </summary>
public void SendSbytePairInt(sbyte first, sbyte second, int third)
{
Packet _pbCmd = new Packet(29);
try
{
_pbCmd.GetBuffer().Write(first);
_pbCmd.GetBuffer().Write(second);
_pbCmd.GetBuffer().Write(third);
Send(_pbCmd);
}
catch (System.IO.IOException)
{
} 
} 

/// <summary>
/// Code 28 carries two sbytes followed by a string.
/// </summary>
public void SendSbytePairString(sbyte first, sbyte second, string text)
{
Packet _pbCmd = new Packet(28);
try
{
_pbCmd.GetBuffer().Write(first);
_pbCmd.GetBuffer().Write(second);
_pbCmd.GetBuffer().Append(text);
Send(_pbCmd);
}
catch (System.IO.IOException)
{
} 
} 

public void SendSbytePairIntAlt(sbyte first, sbyte second, int third)
{
Packet _pbCmd = new Packet(11);
try
{
_pbCmd.GetBuffer().Write(first);
_pbCmd.GetBuffer().Write(second);
_pbCmd.GetBuffer().Write(third);
Send(_pbCmd);
}
catch (System.IO.IOException)
{
} 
} 

public void SendSbytePair(sbyte first, sbyte second)
{
Packet _pbCmd = new Packet(30);
try
{
_pbCmd.GetBuffer().Write(first);
_pbCmd.GetBuffer().Write(second);
Send(_pbCmd);
}
catch (System.IO.IOException)
{
} 
} 

/// <summary>
/// A null text is replaced by a string resource before writing, so the string field is always
/// present. This method catches every exception type, while most others here catch only
/// IOException.
/// </summary>
public void SendSbyteString(sbyte value, string text)
{
if (text == null)
{
text = App.Localization.StringResources.GetString5();
} 
Packet _pbCmd = new Packet(-65);
try
{
_pbCmd.GetBuffer().Write(value);
_pbCmd.GetBuffer().Append(text);
Send(_pbCmd);
}
catch (System.Exception)
{
} 
} 

/// <summary>
/// Sends four packets in a fixed order: -1, -47, -79, -86. Dispatch routes all four to both
/// sessions. Only the -47 packet is wrapped in a try block, so an exception while building or
/// sending any of the other three propagates to the caller.
/// </summary>
public void SendClientInfo()
{
Packet _pbCmd = new Packet(-1);
// The -1 packet carries only GameBootstrap.MaxConcurrentRequests.
_pbCmd.GetBuffer().Put(Game.GameBootstrap.MaxConcurrentRequests);
Send(_pbCmd);
Packet _pbCmd2 = new Packet(-47);
try
{
// The order of these writes is the order of the fields on the wire: debug level, memory size,
// device model, the constant 10000, screen width and height, true, 1, app version, device
// identifier and platform kind.
_pbCmd2.GetBuffer().Write(Game.GameBootstrap.DebugLevel);
_pbCmd2.GetBuffer().Write(SystemInfo.systemMemorySize);
_pbCmd2.GetBuffer().Append(SystemInfo.deviceModel);
_pbCmd2.GetBuffer().Write(10000);
_pbCmd2.GetBuffer().Write(Core.GameScreen.ScreenWidth);
_pbCmd2.GetBuffer().Write(Core.GameScreen.ScreenHeight);
_pbCmd2.GetBuffer().Put(true);
_pbCmd2.GetBuffer().Put(1);
_pbCmd2.GetBuffer().Append(Game.GameBootstrap.AppVersion);
_pbCmd2.GetBuffer().Append(Game.GameBootstrap.DeviceIdentifier);
_pbCmd2.GetBuffer().Put(Game.GameBootstrap.PlatformKind);
Send(_pbCmd2);
}
catch (System.IO.IOException)
{
} 
// The -79 packet carries only the build channel string.
Packet _pbCmd3 = new Packet(-79);
_pbCmd3.GetBuffer().Append(Game.GameBootstrap.BuildChannel);
Send(_pbCmd3);
// Reads a previously stored device-id byte array under a resource key. If nothing is stored, a new
// value is generated and saved below, so later calls reuse the same text.
byte[] array = Core.Logger.LoadBytes(App.Localization.StringResources.GetDeviceIdKey(), false);
string text = App.Localization.StringResources.GetString5();
if (array == null)
{
string alphabet = App.Localization.StringResources.GetDeviceIdAlphabet();
int length = alphabet.Length;
// The outer loop runs once (i starts at 1) and the inner loop runs 8 times, so eight characters
// are appended to the starting resource string.
for (int i = 1; i > 0; i--)
{
for (int j = 8; j > 0; j--)
{
// Each pass appends one character from the alphabet, taken at the index returned by
// RandomBelow(length).
text += alphabet.Substring(Core.TrigMath.RandomBelow(length), 1);
}
} 
array = System.Text.Encoding.UTF8.GetBytes(text);
// The generated text is stored as UTF-8 bytes under the same key it was looked up by.
Core.Logger.SaveBytes(App.Localization.StringResources.GetDeviceIdKey(), array);
} 
// Both the loaded bytes and the freshly generated bytes are decoded the same way here.
text = System.Text.Encoding.UTF8.GetString(array);
Packet _pbCmd4 = new Packet(-86);
_pbCmd4.GetBuffer().Put(2);
_pbCmd4.GetBuffer().Write(Game.GameBootstrap.ProtocolVersion);
// Falls back to a string resource when SystemInfo.deviceUniqueIdentifier is null.
_pbCmd4.GetBuffer().Append(SystemInfo.deviceUniqueIdentifier ?? App.Localization.StringResources.GetString5());
_pbCmd4.GetBuffer().Append(SystemInfo.deviceModel);
_pbCmd4.GetBuffer().Append(text);
_pbCmd4.GetBuffer().Append(Game.GameBootstrap.IsRestricted);
_pbCmd4.GetBuffer().Put((int)Game.GameBootstrap.ReleaseStage);
Send(_pbCmd4);
} 

/// <summary>
/// Code -87 is shared by many methods below. The first integer Put into the buffer (0 here) selects
/// the variant, and the remaining fields depend on that value.
/// </summary>
public void SendPositionLog(float first, float second, string message)
{
Packet _pbCmd = new Packet(-87);
try
{
_pbCmd.GetBuffer().Put(0);
// float.ToString() with no arguments formats with the current culture, so the decimal separator in
// the text depends on the device locale.
_pbCmd.GetBuffer().Append(first.ToString());
_pbCmd.GetBuffer().Append(second.ToString());
_pbCmd.GetBuffer().Append(message);
Send(_pbCmd);
}
catch (System.Exception)
{
} 
} 

public void SendInt(int value)
{
Packet _pbCmd = new Packet(24);
try
{
_pbCmd.GetBuffer().Write(value);
Send(_pbCmd);
}
catch (System.IO.IOException)
{
} 
} 

public void SendThreeStrings(string first, string second, string third)
{
Packet _pbCmd = new Packet(-33);
try
{
_pbCmd.GetBuffer().Append(first);
_pbCmd.GetBuffer().Append(second);
_pbCmd.GetBuffer().Append(third);
Send(_pbCmd);
}
catch (System.IO.IOException)
{
} 
} 

public void SendVersionCheck()
{
Packet _pbCmd = new Packet(-32);
try
{
_pbCmd.GetBuffer().Append(Game.GameBootstrap.DeviceIdentifier);
Send(_pbCmd);
}
catch (System.Exception)
{
} 
} 

/// <summary>
/// Variant 1 of code -87, with no further fields.
/// </summary>
public void SendFlagOne()
{
Packet _pbCmd = new Packet(-87);
try
{
_pbCmd.GetBuffer().Put(1);
Send(_pbCmd);
}
catch (System.Exception)
{
} 
} 

/// <summary>
/// Variant 14 of code -87 carries the code byte widened to int. Before sending, the current local
/// time is logged as an error, formatted as day, month, year, hour, minute and second in that
/// order.
/// </summary>
public void SendErrorCode(byte code)
{
Packet _pbCmd = new Packet(-87);
try
{
_pbCmd.GetBuffer().Put(14);
_pbCmd.GetBuffer().Put((int)code);
Debug.LogError(string.Format(App.Localization.StringResources.GetTimestampFormat(), new object[]
{
System.DateTime.Now.Day,
System.DateTime.Now.Month,
System.DateTime.Now.Year,
System.DateTime.Now.Hour,
System.DateTime.Now.Minute,
System.DateTime.Now.Second
}));
Send(_pbCmd);
}
catch (System.Exception)
{
} 
} 

/// <summary>
/// Variant 15 of code -87 is followed by each item's Priority, in array order. No item count is
/// written before them. A null array or a null element throws inside the bare catch, and nothing is
/// sent.
/// </summary>
public void SendItemList(ItemInfo[] items)
{
Packet _pbCmd = new Packet(-87);
try
{
_pbCmd.GetBuffer().Put(15);
for (int i = 0; i < items.Length; i++)
{
_pbCmd.GetBuffer().Put(items[i].Priority);
} 
Send(_pbCmd);
}
catch
{
} 
} 

/// <summary>
/// Code 111 carries one int written with Put.
/// </summary>
public void SendIntReply(int value)
{
Packet _pbCmd = new Packet(111);
try
{
_pbCmd.GetBuffer().Put(value);
Send(_pbCmd);
}
catch (System.IO.IOException)
{
} 
} 

public void SendFourStrings(string first, string second, string third, string fourth)
{
Packet _pbCmd = new Packet(-30);
try
{
_pbCmd.GetBuffer().Append(first);
_pbCmd.GetBuffer().Append(second);
_pbCmd.GetBuffer().Append(third);
Send(_pbCmd);
}
catch (System.IO.IOException)
{
} 
} 

/// <summary>
/// Code -30 carries the two strings in argument order.
/// </summary>
public void SendTwoStrings(string first, string second)
{
Packet _pbCmd = new Packet(-30);
try
{
_pbCmd.GetBuffer().Append(first);
_pbCmd.GetBuffer().Append(second);
Send(_pbCmd);
}
catch (System.IO.IOException)
{
} 
} 

public void SendLevel(int level)
{
Packet _pbCmd = new Packet(-49);
try
{
_pbCmd.GetBuffer().Write(level);
Send(_pbCmd);
}
catch (System.IO.IOException)
{
} 
} 

/// <summary>
/// Code 38 carries one short written with Put.
/// </summary>
public void SendShort(short value)
{
Packet _pbCmd = new Packet(38);
try
{
_pbCmd.GetBuffer().Put(value);
Send(_pbCmd);
}
catch (System.IO.IOException)
{
} 
} 

public void SendIntString(int value, string text)
{
Packet _pbCmd = new Packet(-36);
try
{
_pbCmd.GetBuffer().Write(value);
_pbCmd.GetBuffer().Append(text);
Send(_pbCmd);
}
catch (System.IO.IOException)
{
} 
} 

/// <summary>
/// Code 127 is also used by SendSbyte, SendIntV, SendEmptyW, SendEmptyX, SendEmptyY, SendEmptyZ and
/// SendShortInt. Those packets differ only in the fields that follow the code.
/// </summary>
public void SendSbyteIntShort(sbyte first, int second, short third)
{
Packet _pbCmd = new Packet(127);
try
{
_pbCmd.GetBuffer().Write(first);
_pbCmd.GetBuffer().Put(second);
_pbCmd.GetBuffer().Put(third);
Send(_pbCmd);
}
catch (System.Exception)
{
} 
} 

public void SendSbyte(sbyte value)
{
Packet _pbCmd = new Packet(127);
try
{
_pbCmd.GetBuffer().Write(value);
Send(_pbCmd);
}
catch (System.Exception)
{
} 
} 

/// <summary>
/// There is no try block here, so any exception from Send reaches the caller.
/// </summary>
public void SendEmpty39()
{
Packet _pbCmd = new Packet(39);
Send(_pbCmd);
} 

/// <summary>
/// Variant 0 of code -93 carries nothing after the selector.
/// </summary>
public void SendZeroFlag()
{
Packet _pbCmd = new Packet(-93);
try
{
_pbCmd.GetBuffer().Put(0);
Send(_pbCmd);
}
catch (System.Exception)
{
} 
} 

/// <summary>
/// Variant 1 of code -93. The second string is written only when kind is 2. For any other kind, the
/// second argument is ignored.
/// </summary>
public void SendSbyteStrings(sbyte kind, string first, string second)
{
Packet _pbCmd = new Packet(-93);
try
{
_pbCmd.GetBuffer().Put(1);
_pbCmd.GetBuffer().Write(kind);
_pbCmd.GetBuffer().Append(first);
if (kind == 2)
{
_pbCmd.GetBuffer().Append(second);
} 
Send(_pbCmd);
}
catch (System.Exception)
{
} 
} 

public void SendStringPair(string first, string second)
{
Packet _pbCmd = new Packet(57);
try
{
_pbCmd.GetBuffer().Append(first);
_pbCmd.GetBuffer().Append(second);
Send(_pbCmd);
}
catch (System.IO.IOException)
{
} 
} 

/// <summary>
/// Code -5 layout: action button text, the connection's CurrentId, the item count as an sbyte, then
/// each item's Id in order.
/// </summary>
public void SendInventory()
{
Packet _pbCmd = new Packet(-5);
try
{
_pbCmd.GetBuffer().Append(App.Dialogs.StartScreen.GetInstance().ActionButton.GetText());
_pbCmd.GetBuffer().Write(Game.GameBootstrap.Connection.CurrentId);
int count = Game.GameBootstrap.Connection.Inventory.Access();
// The count is cast to sbyte, so a count above 127 wraps (200 becomes -56). The loop below still
// writes all 200 ids.
_pbCmd.GetBuffer().Write((sbyte)count);
for (int i = 0; i < count; i++)
{
// Each entry is cast to Core.Item. Only IOException is caught, so a failed cast propagates to the
// caller.
Core.Item item = (Core.Item)Game.GameBootstrap.Connection.Inventory.Access(i);
_pbCmd.GetBuffer().Put(item.Id);
} 
Send(_pbCmd);
}
catch (System.IO.IOException)
{
} 
} 

public void SendShortPair(short first, short second)
{
Packet _pbCmd = new Packet(-63);
try
{
_pbCmd.GetBuffer().Put(first);
_pbCmd.GetBuffer().Put(second);
Send(_pbCmd);
}
catch (System.IO.IOException)
{
} 
} 

/// <summary>
/// Code -6 is shared with SendIntPair, which writes a different layout.
/// </summary>
public void SendShortPairFlag(short first, short second, bool flag)
{
Packet _pbCmd = new Packet(-6);
try
{
_pbCmd.GetBuffer().Put(first);
_pbCmd.GetBuffer().Put(second);
_pbCmd.GetBuffer().Append(flag);
Send(_pbCmd);
}
catch (System.IO.IOException)
{
} 
} 

/// <summary>
/// Both ints are narrowed before writing: first to short, second to sbyte. For example, second =
/// 300 is written as 44.
/// </summary>
public void SendIntPair(int first, int second)
{
Packet _pbCmd = new Packet(-6);
try
{
_pbCmd.GetBuffer().Put((short)first);
_pbCmd.GetBuffer().Write((sbyte)second);
Send(_pbCmd);
}
catch (System.IO.IOException)
{
} 
} 

public void SendIntQ(int value)
{
Packet _pbCmd = new Packet(-17);
try
{
_pbCmd.GetBuffer().Write(value);
Send(_pbCmd);
}
catch (System.IO.IOException)
{
} 
} 

public void SendShortPairFlagAlt(short first, short second, bool flag)
{
Packet _pbCmd = new Packet(-18);
try
{
_pbCmd.GetBuffer().Put(first);
_pbCmd.GetBuffer().Put(second);
_pbCmd.GetBuffer().Append(flag);
Send(_pbCmd);
}
catch (System.IO.IOException)
{
} 
} 

/// <summary>
/// Code -1 is routed to both sessions by Dispatch, the same as the first packet of SendClientInfo.
/// </summary>
public void SendIntR(int value)
{
Packet _pbCmd = new Packet(-1);
try
{
_pbCmd.GetBuffer().Put(value);
Send(_pbCmd);
}
catch (System.IO.IOException)
{
} 
} 

/// <summary>
/// The header byte is count minus the number of positions where either array holds -1. Every one of
/// the count pairs is still written. For example, count 3 with pairs (1,2), (-1,5), (4,-1) writes a
/// header of 1 followed by all three pairs.
/// </summary>
public void SendShortArrays(byte count, short[] firstValues, short[] secondValues)
{
Packet _pbCmd = new Packet(-100);
try
{
byte b2 = 0;
b2 = count;
// Arrays shorter than count throw IndexOutOfRangeException, which is not caught here.
for (int i = 0; i < (int)count; i++)
{
if (firstValues[i] == -1 || secondValues[i] == -1)
{
b2 -= 1;
} 
} 
_pbCmd.GetBuffer().Put((int)b2);
for (int j = 0; j < (int)count; j++)
{
_pbCmd.GetBuffer().Put(firstValues[j]);
_pbCmd.GetBuffer().Put(secondValues[j]);
} 
Send(_pbCmd);
}
catch (System.IO.IOException)
{
} 
} 

/// <summary>
/// AddQuestion is called on the loading screen only after Send returns without an IOException.
/// </summary>
public void SendSbyteCompact(sbyte value)
{
Packet _pbCmd = new Packet(-69);
try
{
_pbCmd.GetBuffer().Write(value);
Send(_pbCmd);
App.Dialogs.LoadingScreen.GetInstance().AddQuestion();
}
catch (System.IO.IOException)
{
} 
} 

/// <summary>
/// Logs the value, then sends variant 26 of code -51. Unlike the other -51 builders here, this one
/// goes through Send, so Dispatch routes it to the data session only.
/// </summary>
public void SendShortLogged(short value)
{
Debug.LogError(App.Localization.StringResources.GetProgressLogLabel() + value);
Packet _pbCmd = new Packet(-51);
try
{
_pbCmd.GetBuffer().Put(26);
_pbCmd.GetBuffer().Put(value);
Send(_pbCmd);
App.Dialogs.LoadingScreen.GetInstance().AddQuestion();
}
catch (System.IO.IOException)
{
} 
} 

public void SendIntS(int value)
{
Packet _pbCmd = new Packet(-19);
try
{
_pbCmd.GetBuffer().Put(value);
Send(_pbCmd);
}
catch (System.IO.IOException)
{
} 
} 

/// <summary>
/// Code -75 carries a single 0 selector.
/// </summary>
public void SendZeroFlagV()
{
Packet _pbCmd = new Packet(-75);
try
{
_pbCmd.GetBuffer().Put(0);
Send(_pbCmd);
}
catch (System.Exception)
{
} 
} 

public void SendIntT(int value)
{
Packet _pbCmd = new Packet(-68);
try
{
_pbCmd.GetBuffer().Write(value);
Send(_pbCmd);
}
catch (System.Exception)
{
} 
} 

public void SendIntU(int value)
{
Packet _pbCmd = new Packet(-67);
try
{
_pbCmd.GetBuffer().Put(value);
Send(_pbCmd);
}
catch (System.IO.IOException)
{
} 
} 

/// <summary>
/// Code 127 carrying one int written with Write.
/// </summary>
public void SendIntV(int value)
{
Packet _pbCmd = new Packet(127);
try
{
_pbCmd.GetBuffer().Write(value);
Send(_pbCmd);
}
catch (System.Exception)
{
} 
} 

public void SendEmptyW()
{
Packet _pbCmd = new Packet(127);
try
{
_pbCmd.GetBuffer().Put(0);
Send(_pbCmd);
}
catch (System.IO.IOException)
{
} 
} 

public void SendEmptyX()
{
Packet _pbCmd = new Packet(127);
try
{
_pbCmd.GetBuffer().Put(1);
Send(_pbCmd);
}
catch (System.IO.IOException)
{
} 
} 

public void SendShortInt(short first, int second)
{
Packet _pbCmd = new Packet(127);
try
{
_pbCmd.GetBuffer().Put(first);
_pbCmd.GetBuffer().Write(second);
Send(_pbCmd);
}
catch (System.IO.IOException)
{
} 
} 

public void SendEmptyY()
{
Packet _pbCmd = new Packet(127);
try
{
_pbCmd.GetBuffer().Put(2);
Send(_pbCmd);
}
catch (System.IO.IOException)
{
} 
} 

/// <summary>
/// Code 127 with no payload at all.
/// </summary>
public void SendEmptyZ()
{
Packet _pbCmd = new Packet(127);
try
{
Send(_pbCmd);
}
catch (System.IO.IOException)
{
} 
} 

/// <summary>
/// The two bytes are widened to int before Put. The first and last ints go through Write and Put
/// respectively.
/// </summary>
public void SendIntBytesInt(int first, byte second, byte third, int fourth)
{
Packet _pbCmd = new Packet(-73);
try
{
_pbCmd.GetBuffer().Write(first);
_pbCmd.GetBuffer().Put((int)second);
_pbCmd.GetBuffer().Put((int)third);
_pbCmd.GetBuffer().Put(fourth);
Send(_pbCmd);
}
catch (System.IO.IOException)
{
} 
} 

/// <summary>
/// Logs all three values first. The third int is then narrowed to sbyte, so values outside
/// -128..127 wrap on the wire.
/// </summary>
public void SendIntSbyteIntLogged(int first, sbyte second, int third)
{
Core.Logger.Log(App.Localization.StringResources.GetSendLogLabel1() + first + App.Localization.StringResources.GetSendLogLabel2() + second + App.Localization.StringResources.GetSendLogLabel3() + third);
Packet _pbCmd = new Packet(-61);
try
{
_pbCmd.GetBuffer().Write(first);
_pbCmd.GetBuffer().Write(second);
_pbCmd.GetBuffer().Write((sbyte)third);
Send(_pbCmd);
}
catch (System.IO.IOException)
{
} 
} 

public void SendIntSbyteString(int first, sbyte second, string text)
{
Packet _pbCmd = new Packet(-70);
try
{
_pbCmd.GetBuffer().Write(first);
_pbCmd.GetBuffer().Write(second);
_pbCmd.GetBuffer().Append(text);
Send(_pbCmd);
}
catch (System.IO.IOException)
{
} 
} 

/// <summary>
/// Writes the array length before the strings. A null array or null entry throws a
/// NullReferenceException, which only IOException handling does not catch.
/// </summary>
public void SendIntSbyteStrings(int first, sbyte second, string[] values)
{
Packet _pbCmd = new Packet(-71);
try
{
_pbCmd.GetBuffer().Write(first);
_pbCmd.GetBuffer().Write(second);
_pbCmd.GetBuffer().Put(values.Length);
for (int i = 0; i < values.Length; i++)
{
_pbCmd.GetBuffer().Append(values[i]);
} 
Send(_pbCmd);
}
catch (System.IO.IOException)
{
} 
} 

public void SendIntByte(int first, byte second)
{
Packet _pbCmd = new Packet(-97);
try
{
_pbCmd.GetBuffer().Write(first);
_pbCmd.GetBuffer().Put((int)second);
Send(_pbCmd);
}
catch (System.Exception)
{
} 
} 

/// <summary>
/// Sets useAltLayout on the list menu before building the packet, so the flag stays set even if
/// sending fails. SendIntY sends the same code -59 layout without touching the flag.
/// </summary>
public void SendIntMarkDirty(int value)
{
Core.Logger.Log(App.Localization.StringResources.GetListLogLabel() + value);
App.Dialogs.ScrollableListMenu.GetInstance().useAltLayout = true;
Packet _pbCmd = new Packet(-59);
try
{
_pbCmd.GetBuffer().Write(value);
Send(_pbCmd);
}
catch (System.IO.IOException)
{
} 
} 

public void SendStringTriple(string first, string second, string third)
{
Packet _pbCmd = new Packet(-64);
try
{
_pbCmd.GetBuffer().Append(first);
_pbCmd.GetBuffer().Append(second);
_pbCmd.GetBuffer().Append(third);
Send(_pbCmd);
}
catch (System.IO.IOException)
{
} 
} 

public void SendStringPairA(string first, string second)
{
Packet _pbCmd = new Packet(-58);
try
{
_pbCmd.GetBuffer().Append(first);
_pbCmd.GetBuffer().Append(second);
Send(_pbCmd);
}
catch (System.IO.IOException)
{
} 
} 

public void SendStringPairB(string first, string second)
{
Packet _pbCmd = new Packet(-54);
try
{
_pbCmd.GetBuffer().Append(first);
_pbCmd.GetBuffer().Append(second);
Send(_pbCmd);
}
catch (System.IO.IOException)
{
} 
} 

/// <summary>
/// Variant 1 of code -56 carries an int and a short. SendIntX uses variant 2 with a single int.
/// </summary>
public void SendIntShort(int first, short second)
{
Packet _pbCmd = new Packet(-56);
try
{
_pbCmd.GetBuffer().Put(1);
_pbCmd.GetBuffer().Put(first);
_pbCmd.GetBuffer().Put(second);
Send(_pbCmd);
}
catch (System.Exception)
{
} 
} 

public void SendIntX(int value)
{
Packet _pbCmd = new Packet(-56);
try
{
_pbCmd.GetBuffer().Put(2);
_pbCmd.GetBuffer().Put(value);
Send(_pbCmd);
}
catch (System.Exception)
{
} 
} 

public void SendIntStringAlt(int value, string text)
{
Packet _pbCmd = new Packet(-72);
try
{
_pbCmd.GetBuffer().Write(value);
_pbCmd.GetBuffer().Append(text);
Send(_pbCmd);
}
catch (System.Exception)
{
} 
} 

/// <summary>
/// The third argument is narrowed to short before writing.
/// </summary>
public void SendIntSbyteIntSbyte(int first, sbyte second, int third, sbyte fourth)
{
Packet _pbCmd = new Packet(-81);
try
{
_pbCmd.GetBuffer().Write(first);
_pbCmd.GetBuffer().Write(second);
_pbCmd.GetBuffer().Put((short)third);
_pbCmd.GetBuffer().Write(fourth);
Send(_pbCmd);
}
catch (System.Exception)
{
} 
} 

/// <summary>
/// Code -83 is shared with SendShortIntDefault. Here the first int is narrowed to short, which
/// makes the two layouts match.
/// </summary>
public void SendIntPairAlt(int first, int second)
{
Packet _pbCmd = new Packet(-83);
try
{
_pbCmd.GetBuffer().Put((short)first);
_pbCmd.GetBuffer().Write(second);
Send(_pbCmd);
}
catch (System.IO.IOException)
{
} 
} 

/// <summary>
/// When second is omitted, -1 is written.
/// </summary>
public void SendShortIntDefault(short first, int second = -1)
{
Packet _pbCmd = new Packet(-83);
try
{
_pbCmd.GetBuffer().Put(first);
_pbCmd.GetBuffer().Write(second);
Send(_pbCmd);
}
catch (System.IO.IOException)
{
} 
} 

public void SendIntY(int value)
{
Packet _pbCmd = new Packet(-59);
try
{
_pbCmd.GetBuffer().Write(value);
Send(_pbCmd);
}
catch (System.IO.IOException)
{
} 
} 

/// <summary>
/// Code -62 carries one sbyte.
/// </summary>
public void SendSbyteP(sbyte value)
{
Packet _pbCmd = new Packet(-62);
try
{
_pbCmd.GetBuffer().Write(value);
Send(_pbCmd);
}
catch (System.IO.IOException)
{
} 
} 

/// <summary>
/// Variant 2 of code -88. SendStringPairT uses 1 and SendIntStringsBool uses 0, each followed by
/// its own fields.
/// </summary>
public void SendIntZ(int value)
{
Packet _pbCmd = new Packet(-88);
try
{
_pbCmd.GetBuffer().Put(2);
_pbCmd.GetBuffer().Put(value);
Send(_pbCmd);
}
catch (System.Exception)
{
} 
} 

/// <summary>
/// The sbyte is written before the text, the reverse of the parameter order. Its value occupies the
/// position where the other -88 methods put their selector.
/// </summary>
public void SendStringSbyte(string text, sbyte value)
{
Packet _pbCmd = new Packet(-88);
try
{
_pbCmd.GetBuffer().Write(value);
_pbCmd.GetBuffer().Append(text);
Send(_pbCmd);
}
catch (System.Exception)
{
} 
} 

/// <summary>
/// Code -87 with no selector or payload. There is no try block, so exceptions propagate to the
/// caller.
/// </summary>
public void SendEmptyTa()
{
Packet _pbCmd = new Packet(-87);
Send(_pbCmd);
} 

/// <summary>
/// Variant 8 of code -87 takes a second selector. This method uses 3; the methods below use 4, 0, 6
/// and 5.
/// </summary>
public void SendEmptyTb()
{
Packet _pbCmd = new Packet(-87);
try
{
_pbCmd.GetBuffer().Put(8);
_pbCmd.GetBuffer().Put(3);
Send(_pbCmd);
}
catch
{
} 
} 

/// <summary>
/// Selectors 8, 4 and 1, followed by the byte widened to int. SendEmptyTe sends 8, 4, 0 with
/// nothing after it.
/// </summary>
public void SendByteCompact(byte value)
{
Packet _pbCmd = new Packet(-87);
try
{
_pbCmd.GetBuffer().Put(8);
_pbCmd.GetBuffer().Put(4);
_pbCmd.GetBuffer().Put(1);
_pbCmd.GetBuffer().Put((int)value);
Send(_pbCmd);
}
catch
{
} 
} 

public void SendStringPairR(string first, string second)
{
Packet _pbCmd = new Packet(-87);
try
{
_pbCmd.GetBuffer().Put(8);
_pbCmd.GetBuffer().Put(0);
_pbCmd.GetBuffer().Append(first);
_pbCmd.GetBuffer().Append(second);
Send(_pbCmd);
}
catch
{
} 
} 

public void SendEmptyTc()
{
Packet _pbCmd = new Packet(-87);
try
{
_pbCmd.GetBuffer().Put(8);
_pbCmd.GetBuffer().Put(6);
Send(_pbCmd);
}
catch
{
} 
} 

/// <summary>
/// Variant 17 of code -87, with no further fields.
/// </summary>
public void SendEmptyTd()
{
Packet _pbCmd = new Packet(-87);
try
{
_pbCmd.GetBuffer().Put(17);
Send(_pbCmd);
}
catch
{
} 
} 

public void SendEmptyTe()
{
Packet _pbCmd = new Packet(-87);
try
{
_pbCmd.GetBuffer().Put(8);
_pbCmd.GetBuffer().Put(4);
_pbCmd.GetBuffer().Put(0);
Send(_pbCmd);
}
catch
{
} 
} 

public void SendStringPairS(string first, string second)
{
Packet _pbCmd = new Packet(-87);
try
{
_pbCmd.GetBuffer().Put(8);
_pbCmd.GetBuffer().Put(5);
_pbCmd.GetBuffer().Append(first);
_pbCmd.GetBuffer().Append(second);
Send(_pbCmd);
}
catch
{
} 
} 

/// <summary>
/// Variant 10 of code -87: two strings, then an int.
/// </summary>
public void SendStringPairInt(string first, string second, int value)
{
Packet _pbCmd = new Packet(-87);
try
{
_pbCmd.GetBuffer().Put(10);
_pbCmd.GetBuffer().Append(first);
_pbCmd.GetBuffer().Append(second);
_pbCmd.GetBuffer().Put(value);
Send(_pbCmd);
}
catch (System.Exception)
{
} 
} 

public void SendStringPairT(string first, string second)
{
Packet _pbCmd = new Packet(-88);
try
{
_pbCmd.GetBuffer().Put(1);
_pbCmd.GetBuffer().Append(first);
_pbCmd.GetBuffer().Append(second);
Send(_pbCmd);
}
catch (System.Exception)
{
} 
} 

/// <summary>
/// The first int is narrowed to sbyte and the second to short.
/// </summary>
public void SendIntIntShort(int first, int second, short third)
{
Packet _pbCmd = new Packet(-89);
try
{
_pbCmd.GetBuffer().Write((sbyte)first);
_pbCmd.GetBuffer().Put((short)second);
_pbCmd.GetBuffer().Put(third);
Send(_pbCmd);
}
catch (System.Exception)
{
} 
} 

/// <summary>
/// Code 48: an sbyte, an int, then an sbyte, all written with Write.
/// </summary>
public void SendSbyteIntSbyte(sbyte first, int second, sbyte third)
{
Packet _pbCmd = new Packet(48);
try
{
_pbCmd.GetBuffer().Write(first);
_pbCmd.GetBuffer().Write(second);
_pbCmd.GetBuffer().Write(third);
Send(_pbCmd);
}
catch (System.Exception)
{
} 
} 

/// <summary>
/// Code -14 uses selector 0 with no payload. SendIntTa uses selector 1 followed by an int.
/// </summary>
public void SendEmptyTf()
{
Packet _pbCmd = new Packet(-14);
try
{
_pbCmd.GetBuffer().Put(0);
Send(_pbCmd);
}
catch (System.Exception)
{
} 
} 

public void SendIntTa(int value)
{
Packet _pbCmd = new Packet(-14);
try
{
_pbCmd.GetBuffer().Put(1);
_pbCmd.GetBuffer().Put(value);
Send(_pbCmd);
}
catch (System.Exception)
{
} 
} 

/// <summary>
/// An empty -26 packet sent without a try block.
/// </summary>
public void SendEmptyTg()
{
Packet pbCmd = new Packet(-26);
Send(pbCmd);
} 

/// <summary>
/// A value of -1 means no payload. Any other value is written as one sbyte.
/// </summary>
public void SendSbyteQ(sbyte value)
{
Packet _pbCmd = new Packet(-24);
try
{
if (value != -1)
{
_pbCmd.GetBuffer().Write(value);
} 
Send(_pbCmd);
}
catch (System.Exception)
{
} 
} 

/// <summary>
/// Code -88 with two 0 integers ahead of the payload. The bool is sent as the integer 1 or 0.
/// </summary>
public void SendIntStringsBool(int value, string first, string second, bool flag)
{
Packet _pbCmd = new Packet(-88);
try
{
_pbCmd.GetBuffer().Put(0);
_pbCmd.GetBuffer().Put(0);
_pbCmd.GetBuffer().Write(value);
_pbCmd.GetBuffer().Append(first);
_pbCmd.GetBuffer().Append(second);
_pbCmd.GetBuffer().Put(flag ? 1 : 0);
Send(_pbCmd);
}
catch (System.Exception)
{
} 
} 

public void SendSbyteR(sbyte value)
{
Packet _pbCmd = new Packet(-22);
try
{
_pbCmd.GetBuffer().Write(value);
Send(_pbCmd);
}
catch (System.Exception)
{
} 
} 

public void SendSbytePairAlt(sbyte first, sbyte second)
{
Packet _pbCmd = new Packet(-23);
try
{
_pbCmd.GetBuffer().Write(first);
_pbCmd.GetBuffer().Write(second);
Send(_pbCmd);
}
catch (System.Exception)
{
} 
} 

/// <summary>
/// The MainScene's current tab and index are written ahead of the short. Their values are read at
/// the moment of the call.
/// </summary>
public void SendShortP(short value)
{
Packet _pbCmd = new Packet(-21);
try
{
_pbCmd.GetBuffer().Write(App.Dialogs.MainScene.SelectedTab);
_pbCmd.GetBuffer().Write(App.Dialogs.MainScene.SelectedIndex);
_pbCmd.GetBuffer().Put(value);
Send(_pbCmd);
}
catch (System.Exception)
{
} 
} 

/// <summary>
/// Registers the value with ItemCatalog.PendingIds before sending. Code -108 is routed to the data
/// session only.
/// </summary>
public void SendShortQ(short value)
{
Packet _pbCmd = new Packet(-108);
try
{
_pbCmd.GetBuffer().Put(value);
ItemCatalog.PendingIds.Access((object)value);
Send(_pbCmd);
}
catch (System.Exception)
{
} 
} 

/// <summary>
/// Code -109 also goes to the data session only.
/// </summary>
public void SendShortR(short value)
{
Packet _pbCmd = new Packet(-109);
try
{
_pbCmd.GetBuffer().Put(value);
Send(_pbCmd);
}
catch (System.Exception)
{
} 
} 

/// <summary>
/// This packet never reaches Send, so neither Dispatch nor Flush runs for it. It is handed to
/// LoadingScreen.HandleAnswer, and AddQuestion is called afterwards.
/// </summary>
public void SendBytePairShort(byte first, byte second, short third)
{
Packet _pbCmd = new Packet(-51);
try
{
_pbCmd.GetBuffer().Put((int)first);
_pbCmd.GetBuffer().Put((int)second);
_pbCmd.GetBuffer().Put(third);
App.Dialogs.LoadingScreen.GetInstance().HandleAnswer(_pbCmd);
App.Dialogs.LoadingScreen.GetInstance().AddQuestion();
}
catch (System.Exception)
{
} 
} 

/// <summary>
/// The same HandleAnswer-then-AddQuestion path as SendBytePairShort, carrying one widened byte.
/// </summary>
public void SendByteP(byte value)
{
Packet _pbCmd = new Packet(-51);
try
{
_pbCmd.GetBuffer().Put((int)value);
App.Dialogs.LoadingScreen.GetInstance().HandleAnswer(_pbCmd);
App.Dialogs.LoadingScreen.GetInstance().AddQuestion();
}
catch (System.Exception)
{
} 
} 

/// <summary>
/// SendByteShort, SendByteShortAlt and SendByteShortB build identical packets and follow the same
/// HandleAnswer path.
/// </summary>
public void SendByteShort(byte first, short second)
{
Packet _pbCmd = new Packet(-51);
try
{
_pbCmd.GetBuffer().Put((int)first);
_pbCmd.GetBuffer().Put(second);
App.Dialogs.LoadingScreen.GetInstance().HandleAnswer(_pbCmd);
App.Dialogs.LoadingScreen.GetInstance().AddQuestion();
}
catch (System.Exception)
{
} 
} 

public void SendByteShortAlt(byte first, short second)
{
Packet _pbCmd = new Packet(-51);
try
{
_pbCmd.GetBuffer().Put((int)first);
_pbCmd.GetBuffer().Put(second);
App.Dialogs.LoadingScreen.GetInstance().HandleAnswer(_pbCmd);
App.Dialogs.LoadingScreen.GetInstance().AddQuestion();
}
catch (System.Exception)
{
} 
} 

public void SendByteShortB(byte first, short second)
{
Packet _pbCmd = new Packet(-51);
try
{
_pbCmd.GetBuffer().Put((int)first);
_pbCmd.GetBuffer().Put(second);
App.Dialogs.LoadingScreen.GetInstance().HandleAnswer(_pbCmd);
App.Dialogs.LoadingScreen.GetInstance().AddQuestion();
}
catch (System.Exception)
{
} 
} 

/// <summary>
/// Code -25 carries one string.
/// </summary>
public void SendString(string text)
{
Packet _pbCmd = new Packet(-25);
try
{
_pbCmd.GetBuffer().Append(text);
Send(_pbCmd);
}
catch (System.Exception)
{
} 
} 

public void SendIntTb(int value)
{
Packet _pbCmd = new Packet(-50);
try
{
_pbCmd.GetBuffer().Write(value);
Send(_pbCmd);
}
catch (System.Exception)
{
} 
} 

/// <summary>
/// The wait box is opened before the packet is built, so it opens even when sending throws.
/// </summary>
public void SendIntTc(int value)
{
Core.GameScreen.OpenWaitBox();
Packet _pbCmd = new Packet(-99);
try
{
_pbCmd.GetBuffer().Put(value);
Send(_pbCmd);
}
catch (System.Exception)
{
} 
} 

/// <summary>
/// Opens the wait box, then sends an empty code 1 packet with no try block.
/// </summary>
public void SendEmptyTh()
{
Core.GameScreen.OpenWaitBox();
Packet pbCmd = new Packet(1);
Send(pbCmd);
} 

/// <summary>
/// Code 5 also opens the wait box first, then writes one int with Put and one with Write.
/// </summary>
public void SendIntPairP(int first, int second)
{
Core.GameScreen.OpenWaitBox();
Packet _pbCmd = new Packet(5);
try
{
_pbCmd.GetBuffer().Put(first);
_pbCmd.GetBuffer().Write(second);
Send(_pbCmd);
}
catch (System.Exception)
{
} 
} 

public void SendIntTd(int value)
{
Packet _pbCmd = new Packet(2);
try
{
_pbCmd.GetBuffer().Put(value);
Send(_pbCmd);
}
catch (System.Exception)
{
} 
} 

/// <summary>
/// An empty code 98 packet. As with the other untried empty sends, exceptions propagate.
/// </summary>
public void SendEmptyTi()
{
Packet pbCmd = new Packet(98);
Send(pbCmd);
} 

public void SendStringAlone(string text)
{
Packet _pbCmd = new Packet(99);
try
{
_pbCmd.GetBuffer().Append(text);
Send(_pbCmd);
}
catch (System.Exception)
{
} 
} 

public void SendEmptyTj()
{
Packet pbCmd = new Packet(92);
Send(pbCmd);
} 

public void SendIntTe(int value)
{
Packet _pbCmd = new Packet(-102);
try
{
_pbCmd.GetBuffer().Write(value);
Send(_pbCmd);
}
catch (System.Exception)
{
} 
} 

public void SendEmptyTk()
{
Packet pbCmd = new Packet(-105);
Send(pbCmd);
} 

public void SendIntTf(int value)
{
Packet _pbCmd = new Packet(-106);
try
{
_pbCmd.GetBuffer().Put(value);
Send(_pbCmd);
}
catch (System.Exception)
{
} 
} 

public void SendSbyteShortPair(sbyte first, short second)
{
Packet _pbCmd = new Packet(-107);
try
{
_pbCmd.GetBuffer().Write(first);
_pbCmd.GetBuffer().Put(second);
Send(_pbCmd);
}
catch (System.Exception)
{
} 
} 

/// <summary>
/// Three strings, followed by a trailing 0 written with Put.
/// </summary>
public void SendStringTripleP(string first, string second, string third)
{
Packet _pbCmd = new Packet(-91);
try
{
_pbCmd.GetBuffer().Append(first);
_pbCmd.GetBuffer().Append(second);
_pbCmd.GetBuffer().Append(third);
_pbCmd.GetBuffer().Put(0);
Send(_pbCmd);
}
catch (System.Exception)
{
} 
} 

/// <summary>
/// The same payload as SendVersionCheck, but sent under code -42 instead of -32.
/// </summary>
public void SendEmptyTl()
{
Packet _pbCmd = new Packet(-42);
try
{
_pbCmd.GetBuffer().Append(Game.GameBootstrap.DeviceIdentifier);
Send(_pbCmd);
}
catch (System.Exception)
{
} 
} 

/// <summary>
/// field4 is an int but goes through Append, while field2 and field3 go through Put. The write
/// order matches the parameter order.
/// </summary>
public void SendNineFields(string field1, int field2, int field3, int field4, string field5, string field6, string field7, string field8, string field9)
{
Packet _pbCmd = new Packet(-106);
try
{
_pbCmd.GetBuffer().Append(field1);
_pbCmd.GetBuffer().Put(field2);
_pbCmd.GetBuffer().Put(field3);
_pbCmd.GetBuffer().Append(field4);
_pbCmd.GetBuffer().Append(field5);
_pbCmd.GetBuffer().Append(field6);
_pbCmd.GetBuffer().Append(field7);
_pbCmd.GetBuffer().Append(field8);
_pbCmd.GetBuffer().Append(field9);
Send(_pbCmd);
}
catch (System.Exception)
{
} 
} 

/// <summary>
/// Goes to HandleAnswer without Send. Unlike SendByteP, it does not call AddQuestion afterwards.
/// </summary>
public void SendSbyteStringLogged(sbyte value, string text)
{
Packet _pbCmd = new Packet(-51);
try
{
_pbCmd.GetBuffer().Write(value);
_pbCmd.GetBuffer().Append(text);
App.Dialogs.LoadingScreen.GetInstance().HandleAnswer(_pbCmd);
}
catch (System.Exception)
{
} 
} 

/// <summary>
/// Variant 13 of code -51, handed to HandleAnswer with no payload.
/// </summary>
public void SendEmptyTm()
{
Packet _pbCmd = new Packet(-51);
try
{
_pbCmd.GetBuffer().Put(13);
App.Dialogs.LoadingScreen.GetInstance().HandleAnswer(_pbCmd);
}
catch (System.Exception)
{
} 
} 

/// <summary>
/// Variant 27 of code -51, carrying one widened byte, also handled locally through HandleAnswer.
/// </summary>
public void SendByteQ(byte value)
{
Packet _pbCmd = new Packet(-51);
try
{
_pbCmd.GetBuffer().Put(27);
_pbCmd.GetBuffer().Put((int)value);
App.Dialogs.LoadingScreen.GetInstance().HandleAnswer(_pbCmd);
}
catch (System.Exception)
{
} 
} 

/// <summary>
/// Variants 4 and 5 of code -87 carry a single int or short respectively.
/// </summary>
public void SendIntTg(int value)
{
Packet _pbCmd = new Packet(-87);
try
{
_pbCmd.GetBuffer().Put(4);
_pbCmd.GetBuffer().Put(value);
Send(_pbCmd);
}
catch (System.Exception)
{
} 
} 

public void SendShortS(short value)
{
Packet _pbCmd = new Packet(-87);
try
{
_pbCmd.GetBuffer().Put(5);
_pbCmd.GetBuffer().Put(value);
Send(_pbCmd);
}
catch (System.Exception)
{
} 
} 

/// <summary>
/// Variant 7 of code -87 takes a second selector: 3 here, 1 in SendEmptyTo, and 4 in SendIntPairQ.
/// </summary>
public void SendEmptyTn()
{
Packet _pbCmd = new Packet(-87);
try
{
_pbCmd.GetBuffer().Put(7);
_pbCmd.GetBuffer().Put(3);
Send(_pbCmd);
}
catch (System.Exception)
{
} 
} 

public void SendEmptyTo()
{
Packet _pbCmd = new Packet(-87);
try
{
_pbCmd.GetBuffer().Put(7);
_pbCmd.GetBuffer().Put(1);
Send(_pbCmd);
}
catch (System.Exception)
{
} 
} 

/// <summary>
/// Selectors 7 and 4, then two ints. second defaults to -1 when omitted.
/// </summary>
public void SendIntPairQ(int first, int second = -1)
{
Packet _pbCmd = new Packet(-87);
try
{
_pbCmd.GetBuffer().Put(7);
_pbCmd.GetBuffer().Put(4);
_pbCmd.GetBuffer().Write(first);
_pbCmd.GetBuffer().Write(second);
Send(_pbCmd);
}
catch (System.Exception)
{
} 
} 

/// <summary>
/// Variant 11 of code -87: selector 0 alone, or selector 1 followed by a short in SendShortT.
/// </summary>
public void SendEmptyTp()
{
Packet _pbCmd = new Packet(-87);
try
{
_pbCmd.GetBuffer().Put(11);
_pbCmd.GetBuffer().Put(0);
Send(_pbCmd);
}
catch (System.Exception)
{
} 
} 

public void SendShortT(short value)
{
Packet _pbCmd = new Packet(-87);
try
{
_pbCmd.GetBuffer().Put(11);
_pbCmd.GetBuffer().Put(1);
_pbCmd.GetBuffer().Put(value);
Send(_pbCmd);
}
catch (System.Exception)
{
} 
} 

/// <summary>
/// Main.timeSend is set right before Send, so it records when the variant 16 packet was queued,
/// even if Send then throws.
/// </summary>
public void SendTimestampNow()
{
Packet _pbCmd = new Packet(-87);
try
{
_pbCmd.GetBuffer().Put(16);
Main.timeSend = System.DateTime.Now;
Send(_pbCmd);
}
catch
{
} 
} 

/// <summary>
/// Variant 12 of code -87 with selector 1, followed by an int written with Write.
/// </summary>
public void SendIntTh(int value)
{
Packet _pbCmd = new Packet(-87);
try
{
_pbCmd.GetBuffer().Put(12);
_pbCmd.GetBuffer().Put(1);
_pbCmd.GetBuffer().Write(value);
Send(_pbCmd);
}
catch (System.Exception)
{
} 
} 

/// <summary>
/// Logs the byte, then sends it widened to int under code 78, which is routed to the game session.
/// </summary>
public void SendByteR(byte value)
{
Core.Logger.Log(App.Localization.StringResources.GetByteLogLabel() + value);
Packet _pbCmd = new Packet(78);
try
{
_pbCmd.GetBuffer().Put((int)value);
Send(_pbCmd);
}
catch (System.Exception)
{
} 
} 
}
}
