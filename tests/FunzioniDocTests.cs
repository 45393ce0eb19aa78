using Xunit;

namespace SOLNONEX.Tests
{
    public class FunzioniDocTests : DbTest
    {
        [Fact]
        public void AliquotaIva_reads_the_rate_of_a_code()
        {
            Row("Tabella IVA", "[Codice IVA], [Aliquota IVA]", "10", 10);
            Row("Tabella IVA", "[Codice IVA], [Aliquota IVA]", "22", 22);

            Assert.Equal(22m, Doc.AliquotaIva(Cnn, "22"));
        }
    }
}
