/*
 * Checks that the bytes from SqLiteHelp.ObjectToBytes can be read back by BinaryFormatter into a
 * ProjectObject with the same id and name.
 */
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using Models;
using Xunit;

namespace ZaltevikCoder.Tests
{
    public class SqLiteHelpTests
    {
        [Fact]
        public void ObjectToBytesGivesBytesThatReadBackIntoTheSameProject()
        {
            var bytes = SqLiteHelp.ObjectToBytes(new ProjectObject { id = 3, name = "shop" });

#pragma warning disable SYSLIB0011
            var project = (ProjectObject)new BinaryFormatter().Deserialize(new MemoryStream(bytes));
#pragma warning restore SYSLIB0011
            Assert.Equal(3, project.id);
            Assert.Equal("shop", project.name);
        }
    }
}
