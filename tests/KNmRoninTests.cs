using System;
using System.Runtime.InteropServices;
using KNmRoninBD;
using Xunit;

namespace KNmRoninBD.Tests
{
    public class KNmRoninTests
    {
        [Fact]
        public void CallsWithoutServerFailForTheCaller()
        {
            var ronin = new KNmRonin();
            Assert.Throws<COMException>(() => ronin.BuscarFechaServidor());
            Assert.ThrowsAny<Exception>(() => ronin.Set_Appserver("127.0.0.1:18801", "127.0.0.1:18802"));
        }
    }
}
