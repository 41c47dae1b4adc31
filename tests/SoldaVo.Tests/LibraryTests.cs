/*
 * Tests the weight barcode decoder, JSonHelpers' message reading and the SQLiteHelper document
 * store. The store is opened with the terminal's activity, so the class joins the "terminal"
 * collection and opens its own SQLiteHelper for each test. Each test instance makes a unique
 * document name from a Guid. Dispose deletes the documents GetDocsAll finds for that name and
 * closes the helper.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JSignalRCommon.Helpers;
using JSignalRCommon.Models;
using JWeightBarcode;
using SoldaVo.DataStructures;
using SoldaVo.Services.LocalDB;
using TalroRo.Models.Documents;
using TalroRo.Models.Enums;
using Xunit;

namespace SoldaVo.Tests
{
    /// <summary>The weight-barcode decoder, the message reader and the document store.</summary>
    [Collection("terminal")] // the document store lives in the terminal's data folder
    public class LibraryTests : IDisposable
    {
        /// <summary>
        /// Both layouts are a two-digit prefix (28 or 29), five product digits P, five weight
        /// digits W and a check digit C.
        /// </summary>
        static readonly CodeDecoder Decoder = new CodeDecoder(new List<string> { "28PPPPPWWWWWC", "29PPPPPWWWWWC" });
        readonly SQLiteHelper db;
        /// <summary>
        /// A new Guid per test keeps each test's documents apart from any others in the store.
        /// </summary>
        readonly string name = "doc-" + Guid.NewGuid();

        public LibraryTests(Terminal terminal)
        {
            db = new SQLiteHelper(terminal.Activity);
        }

        public void Dispose()
        {
            // GetDocsAll(name) also returns name-a and name-b, as the count of 3 in the last test
            // shows, so this cleanup covers them too.
            foreach (var doc in db.GetDocsAll(name))
                db.DeleteDoc(doc.DocId);
            db.Close();
        }

        [Theory]
        [InlineData("2812345007358", "2812345", 0.735)] // the first layout
        [InlineData("2900042012505", "2900042", 1.25)]  // the second of two layouts
        public void AWeightCodeGivesItsProductAndWeight(string code, string product, double weight)
        {
            // 2812345007358 splits as 28 | 12345 | 00735 | 8: the product is the prefix plus P,
            // 2812345, and 00735 reads as 0.735. 2900042012505 splits as 29 | 00042 | 01250 | 5,
            // giving 2900042 and 1.25.
            var content = Decoder.DecodeEAN13(code);
            Assert.Equal((true, product, (decimal)weight), (content.IsValidCode, content.ReturnCode, content.WeightOrPrice));
        }

        [Theory]
        [InlineData("2812345007352")] // fits a layout, wrong check digit
        [InlineData("5900001000014")] // right check digit, fits no layout
        public void OtherCodesAreNotWeightCodes(string code)
        {
            // Either fault alone is enough for IsValidCode to be false.
            Assert.False(Decoder.DecodeEAN13(code).IsValidCode);
        }

        [Fact]
        public void APlainCommandIsNoMessage()
        {
            // A bare command string, which is not JSON, reads as null.
            Assert.Null(JSonHelpers.MessageDeSerialize<MessageType>("GetDeviceStatus"));
        }

        [Fact]
        public void ADocumentAndItsPositionsReadBackAndItsNameIsTakenOnce()
        {
            // AddNewDoc returns the new id, which the position takes as DocId1.
            int id = db.AddNewDoc(new DocTable1 { DocName = name, DocType = "INW" });
            db.AddNewDocPos(new Table2 { DocId1 = id, KodKreskowy1 = "5900001000014", Ilosc = 2 });

            var doc = Assert.Single(db.GetDocsAll(name));
            // The header sums its positions: one record and two units counted.
            Assert.Equal((id, "INW", 1, 2f), (doc.DocId, doc.DocType, doc.DocIleRekordow, doc.DocIleSpisanychSztuk));
            var position = Assert.Single(db.GetAllDocPos(id, ""));
            // The position was saved without a name, so Nazwa is looked up from the product table
            // by barcode.
            Assert.Equal(("5900001000014", (float?)2, "Woda mineralna 1,5 l"), (position.KodKreskowy, position.IloscSpisana, position.Nazwa));
            // A second document with a taken name is refused with -1.
            Assert.Equal(-1, db.AddNewDoc(new DocTable1 { DocName = name, DocType = "INW" }));
        }

        [Fact]
        public void AnImportedDocumentReadsBackAndItsNameIsTakenOnce()
        {
            var document = new InventoryDocument { Name = name, DocumentType = "INW" };
            document.Positions.Add(new InventoryPositionOnDocument { BarCode = "5900001000021", Amount = 3, AmountExpected = 5 });

            // InsertDocumentsList reports one status per document name.
            Assert.Equal(StatusEnum.Success, db.InsertDocumentsList(new[] { document })[name]);
            var position = Assert.Single(db.GetAllDocPos(Assert.Single(db.GetDocsAll(name)).DocId, ""));
            // Amount becomes the counted quantity and AmountExpected the expected one.
            Assert.Equal(("5900001000021", (float?)3, (float?)5), (position.KodKreskowy, position.IloscSpisana, position.IloscZadana));
            // Importing again fails on the header, and no second copy appears.
            Assert.Equal(StatusEnum.DbHeaderDocumentInsertError, db.InsertDocumentsList(new[] { document })[name]);
            Assert.Single(db.GetDocsAll(name));

            // The same name twice in one list: the first keeps its place and the import goes on.
            var first = new InventoryDocument { Name = name + "-a", DocumentType = "INW" };
            var next = new InventoryDocument { Name = name + "-b", DocumentType = "INW" };
            // Statuses are keyed by name, so both copies of first share one entry. The count of 3
            // is name, name-a and name-b.
            var statuses = db.InsertDocumentsList(new[] { first, first, next });
            Assert.Equal((StatusEnum.Success, StatusEnum.Success), (statuses[first.Name], statuses[next.Name]));
            Assert.Equal(3, db.GetDocsAll(name).Count);
        }
    }
}
