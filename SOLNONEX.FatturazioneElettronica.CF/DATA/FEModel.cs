/*
 * Entity Framework context that exposes the FE_Documenti table. Its connection comes from
 * Configuration.StaticConnectionString by default, or from a given string that also replaces the
 * shared value.
 */
using System.ComponentModel.DataAnnotations;
using System.Data.Entity;
using System.Resources;

namespace SOLNONEX.FatturazioneElettronica.CF.DATA
{
    public class FEModel : DbContext
    {
        public virtual DbSet<FE_Documenti> FE_Documenti { get; set; }

        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
        }

        public FEModel() : base(SOLNONEX.FatturazioneElettronica.CF.Configuration.StaticConnectionString)
        {
        }

        public FEModel(string cnn) : base(cnn)
        {
            // Overwrites the shared static value, which the parameterless constructor and new
            // Configuration instances read afterwards.
            SOLNONEX.FatturazioneElettronica.CF.Configuration.StaticConnectionString = cnn;
        }

    }
}
