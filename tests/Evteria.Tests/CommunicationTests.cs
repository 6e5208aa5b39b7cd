/*
 * These tests check two parts of the Communication library without a device. A share package of
 * groups and controllers must survive a serialize-deserialize round trip intact. A model string
 * must map to its controller family and that family's key codes.
 */
using System.Collections.Generic;
using System.Linq;
using Communication.Models;
using Communication.Share;
using Communication.Tools;
using Xunit;

namespace Evteria.Tests
{
    public class CommunicationTests
    {
        [Fact]
        public void SharePackageRoundTripKeepsGroupsAndControllers()
        {
            // Optional fields are set on only some entries: comment, favourites, time zone and
            // location. Checking each one afterwards shows whether the round trip drops a set
            // value or moves it to the wrong entry.
            var share = new ShareToSerialize
            {
                GroupModels = new List<GroupModel>
                {
                    new GroupModel { ID = 1, Name = "Line 1", Comment = "north" },
                    new GroupModel { ID = 2, Name = "Line 2" }
                },
                PlcModels = new List<PlcModel>
                {
                    new PlcModel { ID = 1, NickName = "Press", Ip = "10.0.0.5", Port = 20256, GroupID = 1, IsInFavorites = true },
                    new PlcModel { ID = 2, NickName = "Oven", Ip = "10.0.0.6", Port = 20256, GroupID = 1, TimeZone = 7 },
                    new PlcModel { ID = 3, NickName = "Pump", Ip = "10.0.0.7", Port = 502, GroupID = 2, Location = "Hall B" }
                }
            };

            // The result is compared entry by entry, so the order of both lists must stay the
            // same.
            var back = CommunicationUtils.Deserialize<ShareToSerialize>(CommunicationUtils.Serialize(share));

            Assert.Equal(new[] { "Line 1", "Line 2" }, back.GroupModels.Select(g => g.Name));
            Assert.Equal("north", back.GroupModels[0].Comment);
            Assert.Equal(new[] { "Press", "Oven", "Pump" }, back.PlcModels.Select(p => p.NickName));
            Assert.Equal(new[] { 1, 1, 2 }, back.PlcModels.Select(p => p.GroupID));
            Assert.True(back.PlcModels[0].IsInFavorites);
            Assert.Equal(7, back.PlcModels[1].TimeZone);
            Assert.Equal("Hall B", back.PlcModels[2].Location);
        }

        [Fact]
        public void ModelStringPicksItsFamily()
        {
            var converter = new PlsVersionToModelTypeConverter();

            // A V350 model is expected to carry Esc, Min and Max key codes 57, 58 and 61.
            var withKeys = converter.GetPlcModelType("V350-35-BOOT");
            Assert.Equal("V350", withKeys.PlcType);
            Assert.Equal(57, withKeys.EscKey);
            Assert.Equal(58, withKeys.MinKey);
            Assert.Equal(61, withKeys.MaxKey);

            // The SM43 family is expected to have no key codes, so EscKey comes back null.
            var withoutKeys = converter.GetPlcModelType("SM43-J-T20");
            Assert.Equal("Samba4_3", withoutKeys.PlcType);
            Assert.Null(withoutKeys.EscKey);

            // A model string that matches no family gives null rather than an exception.
            Assert.Null(converter.GetPlcModelType("V1040 X"));
        }
    }
}
