/*
 * Tests framework services: PackageProcessor turning base64-wrapped gzip text back into its
 * content, PersistDataService loaders filling typed maps from JSON, ServiceProvider handing out
 * one named instance per service, and BroadcastService delivering only to receivers whose filter
 * lists the action. Pack builds a package in the form the processor is expected to read.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;
using SeldaDex.Services;
using SeldaDex.Services.Broadcast;
using Xunit;

namespace Game.Tests
{
    public class FrameworkTests
    {
        static string Pack(string text)
        {
            var output = new MemoryStream();
            // The GZipStream is disposed before ToArray so its final compressed block and trailer
            // are written; ToArray still works on the closed MemoryStream.
            using (var gzip = new GZipStream(output, CompressionMode.Compress)) gzip.Write(Encoding.UTF8.GetBytes(text));
            return Convert.ToBase64String(output.ToArray());
        }

        [Fact]
        public void PackageIsBase64OfGzipAndItsLinesAreBase64()
        {
            var processor = new PackageProcessor();
            // A line break after the package still yields the original JSON.
            processor.SetupRawData(Pack("{\"a\":1}") + "\n");
            Assert.Equal("{\"a\":1}", processor.ProcessDataToString());

            string line = Convert.ToBase64String(Encoding.UTF8.GetBytes("地图"));
            Assert.Equal("地图", PackageProcessor.ConvertFromBase64(line));

            // ResetProcessor drops the earlier data, so only the new text is read, and that text
            // fails with FormatException.
            processor.ResetProcessor();
            processor.SetupRawData("not a package");
            Assert.Throws<FormatException>(() => processor.ProcessDataToArray());
        }

        [Fact]
        public void LoadersFileMapsByTypeAndToleratePlainNull()
        {
            var persist = new PersistDataService();
            persist.InitService();
            // A plain JSON null leaves the templates empty instead of throwing.
            persist.LoadMonsterBaseData("null");
            Assert.Empty(persist.monsterTemplates);

            persist.LoadStageMapIntroData("{\"G\":{\"introIdentifier\":\"G\",\"mapIdentifier\":7,\"mapType\":\"Guide\"},"
                + "\"S\":{\"introIdentifier\":\"S\",\"mapIdentifier\":8,\"mapType\":\"Small\"}}");
            // Stage 7 is matched to intro G through mapIdentifier 7; no stage data is given for
            // map 8, so GetStageMapData("S") is null, and only the Guide entry lands in
            // guideMapDatas.
            persist.LoadStageMapData("{\"stageIdentifier\":7,\"stageType\":\"Guide\",\"stageTarget\":\"Escape\"}");
            persist.LoadStageMapData("{\"stageIdentifier\":9,\"stageType\":\"Unknown\"}");

            Assert.Equal("G", persist.GetGuideStage());
            Assert.Equal("Escape", persist.GetStageMapData("G").stageTarget);
            Assert.Null(persist.GetStageMapData("S"));
            Assert.Null(persist.GetStageMapData("missing"));
            Assert.Single(persist.guideMapDatas);
        }

        [Fact]
        public void ServiceProviderCreatesAndInitialisesOnceByName()
        {
            var atlas = ServiceProvider.Instance.ProvideService<SpriteAtlasService>("TestAtlasService");
            Assert.Same(atlas, ServiceProvider.Instance.ProvideService<SpriteAtlasService>("TestAtlasService"));
            // InitService ran: the atlas cache exists.
            Assert.False(atlas.CheckAtlas("CommonIcon"));

            var registered = new EventService();
            // RegisterService stores the given instance, which ProvideService then returns as is
            // instead of creating one.
            ServiceProvider.Instance.RegisterService("TestEventService", registered);
            Assert.Same(registered, ServiceProvider.Instance.ProvideService<EventService>("TestEventService"));
        }

        [Fact]
        public void BroadcastReachesOnlyReceiversWhoseFilterNamesTheAction()
        {
            var service = new BroadcastService();
            var heard = new List<string>();
            object menu = new object(), stage = new object();
            service.RegisterReceiver(menu, new BroadcastFilter("GameSystemOperate"), m => heard.Add("menu:" + m.BroadcastContent));
            service.RegisterReceiver(stage, new BroadcastFilter("StageOperate", "GameSystemOperate"), m => heard.Add("stage:" + m.BroadcastContent));

            // Only stage listens for StageOperate; once stage is unregistered, GamePause reaches
            // menu alone, so heard holds one entry from each broadcast.
            service.BroadcastInformation(BroadcastInformation.CreateInformation("StageOperate", "StageClear"));
            service.UnregisterReceivers(stage);
            service.BroadcastInformation(BroadcastInformation.CreateInformation("GameSystemOperate", "GamePause"));

            Assert.Equal(new[] { "stage:StageClear", "menu:GamePause" }, heard);
        }
    }
}
