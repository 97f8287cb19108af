using Core;
using UnityEngine;
using Xunit;

// The payload format the client writes (ByteWriter) and the key mapping the canvas reads (KeyCodeMap).
public class PayloadFormatTests
{
    static byte[] Bytes(ByteWriter w) => w.ToUnsignedByteArray(w.ToArray());

    [Fact]
    public void NumbersAreWrittenBigEndian()
    {
        var w = new ByteWriter();
        w.WriteInt16(0x1234);
        w.WriteInt32(-2);
        w.WriteInt64(0x0102030405060708L);
        w.WriteBool(true);
        Assert.Equal(new byte[] { 0x12, 0x34, 0xFF, 0xFF, 0xFF, 0xFE, 1, 2, 3, 4, 5, 6, 7, 8, 1 }, Bytes(w));
    }

    [Fact]
    public void StringsCarryTheirUtf8LengthFirst()
    {
        var w = new ByteWriter();
        w.WriteUtf8String("hé");
        Assert.Equal(new byte[] { 0, 3, (byte)'h', 0xC3, 0xA9 }, Bytes(w));
    }

    [Fact]
    public void TheBufferGrowsPastItsFirstCapacity()
    {
        var w = new ByteWriter();
        var big = new byte[3000];
        big[2999] = 7;
        w.WriteInt16(1);
        w.WriteByteArray(big);
        sbyte[] all = w.ToArray();
        Assert.Equal(3002, all.Length);
        Assert.Equal(7, all[3001]);
    }

    [Fact]
    public void AKeyWithACodeHidesTheCharacterEventThatFollows()
    {
        Assert.Equal(-5, KeyCodeMap.ToKeyValue(new Event { keyCode = KeyCode.Return }));
        Assert.Equal(0, KeyCodeMap.ToKeyValue(new Event { keyCode = KeyCode.None, character = '\n' }));
        Assert.Equal('a', KeyCodeMap.ToKeyValue(new Event { keyCode = KeyCode.None, character = 'a' }));
        Assert.Equal(-8, KeyCodeMap.ToKeyValue(new Event { keyCode = KeyCode.Backspace }));
        Assert.Equal('b', KeyCodeMap.ToKeyValue(new Event { keyCode = KeyCode.None, character = 'b' }));
    }
}
