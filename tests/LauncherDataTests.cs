/*
 * Checks MyVersion's version parsing and comparison, the protobuf layout and round trip of Fields,
 * and that Game equality goes by Id alone.
 */
using ClassLibraryTORRETRA;
using ProtoBuf;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Xunit;

namespace Tests
{
    public class LauncherDataTests
    {
        [Fact]
        public async Task VersionsCompareByNumbers()
        {
            // Parts are compared as numbers: 10 against 9 makes "1.10" newer, which a text
            // comparison would reverse.
            Assert.True(await MyVersion.ComparisonVer("1.10", "1.9") > 0);
            Assert.True(await MyVersion.ComparisonVer("1.9", "1.10") < 0);
            // A missing trailing part counts as 0, so "1.2" equals "1.2.0". A non-numeric part
            // such as "a" becomes 0.
            Assert.Equal(0, await MyVersion.ComparisonVer("1.2", "1.2.0"));
            Assert.Equal(new List<long> { 1, 0 }, (await MyVersion.ConvertVer("1.a")).version);
            // Characters other than digits and dots are dropped, and the doubled dot collapses, so
            // "v-1.2..3b" becomes "1.2.3".
            Assert.Equal("1.2.3", await MyVersion.VersionReplase("v-1.2..3b"));
            string own = typeof(MyVersion).Assembly.GetName().Version.ToString();
            // VerCompare measures against the library's own assembly version: that version gives 0
            // and a higher one a positive result.
            Assert.Equal(0, await MyVersion.VerCompare(own));
            Assert.True(await MyVersion.VerCompare("999.0") > 0);
        }

        [Fact]
        public void FieldsRoundTripUnderTheirTags()
        {
            var fields = new Fields { database = new List<Database> { new Database { productInstall = "a", downloadSettings = "d" } } };
            var stream = new MemoryStream();
            Serializer.Serialize(stream, fields);
            // поле 1 (database) - сообщение с полем 1 "a" и полем 5 "d"
            Assert.Equal(new byte[] { 0x0A, 0x06, 0x0A, 0x01, (byte)'a', 0x2A, 0x01, (byte)'d' }, stream.ToArray());

            // Serialize leaves the stream at its end, so it is rewound before reading back.
            stream.Position = 0;
            var back = Serializer.Deserialize<Fields>(stream);
            Assert.Equal("a", back.database[0].productInstall);
            Assert.Equal("d", back.database[0].downloadSettings);
        }

        [Fact]
        public void GamesAreTheSameById()
        {
            // Two games with Id "7" differ by Name yet count once, so Name takes no part in
            // equality.
            var games = new HashSet<Game> { new Game { Id = "7", Name = "One" }, new Game { Id = "7", Name = "Two" }, new Game { Id = "8" } };
            Assert.Equal(2, games.Count);
        }
    }
}
