using ElleVo.Maps3DX.Data.Terrains;
using Xunit;

namespace ElleVo.Maps3DX.Data.Tests
{
    public class TerrainTileAddressTests
    {
        [Theory]
        // A terrain is named by its folder or by its TerrainInfo.json; a tile file is
        // "<level>_<x>_<y>.terrain_tile" in that folder.
        [InlineData("http://host/terrain/TerrainInfo.json", "http://host/terrain/3_5_7.terrain_tile")]
        [InlineData("http://host/terrain", "http://host/terrain/3_5_7.terrain_tile")]
        [InlineData(@"C:\terrain\", @"C:\terrain\3_5_7.terrain_tile")]
        public void TileAddressFollowsTheTerrainSource(string source, string expected)
        {
            var tileSource = TerrainUtilities.GetTileSource(TerrainUtilities.NormalizeTerrainSource(source), 3, 5, 7);

            Assert.Equal(expected, tileSource);
        }
    }
}
