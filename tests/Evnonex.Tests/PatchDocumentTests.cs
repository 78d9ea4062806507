/*
 * Checks that a PatchCreatorDocument written as XML and opened again yields an equal model. It
 * also checks that model equality compares the contents of TargetImageFolders, so adding a target
 * folder makes two models differ.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Evnonex.WiX.PatchCreator.Controls;
using Xunit;

namespace Evnonex.Tests
{
    public class PatchDocumentTests
    {
        [Fact]
        public void SavedDocumentOpensAgainWithTheSameModel()
        {
            // Every field is set, including a two-entry folder list, a four-part Sequence and an
            // ampersand in Description that the XML has to escape.
            var model = new PatchCreatorModel
            {
                MsiFileName = "product.msi",
                UpgradeImageFolder = "/images/upgrade",
                TargetImageFolders = new List<string> { "/images/rtm", "/images/sp1" },
                AllowRemoval = true,
                Description = "Fixes & more",
                Category = "Update",
                PatchFamily = "RTM",
                Sequence = new Version(1, 2, 3, 4),
                OutFolder = "/out",
                PatchFileName = "fix",
                EnvironmentWorkingFolder = "/work"
            };
            var document = new PatchCreatorDocument { PatchCreatorModel = model };
            string file = Path.GetTempFileName();
            try
            {
                // Document.Save writes the same XML as ToString.
                File.WriteAllText(file, document.ToString());

                PatchCreatorDocument opened = PatchCreatorDocument.OpenDocument(file);

                Assert.True(model.Equals(opened.PatchCreatorModel));
                // The folder list is also compared directly, entry by entry and in order.
                Assert.Equal(model.TargetImageFolders, opened.PatchCreatorModel.TargetImageFolders);
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void ModelsWithOtherTargetFoldersAreNotEqual()
        {
            var edited = new PatchCreatorModel { MsiFileName = "product.msi", TargetImageFolders = new List<string> { @"C:\img\1.0", @"C:\img\1.5" } };
            var saved = new PatchCreatorModel { MsiFileName = "product.msi", TargetImageFolders = new List<string> { @"C:\img\1.0" } };

            Assert.False(edited.Equals(saved));
            // A fresh copy with the same entries is equal, so Equals compares the list contents,
            // not the list instance.
            saved.TargetImageFolders = new List<string>(edited.TargetImageFolders);
            Assert.True(edited.Equals(saved));
        }
    }
}
