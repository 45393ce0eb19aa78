/*
 * Initial migration that creates the FE_Documenti table with columns matching the FE_Documenti
 * entity, and drops the table again on rollback. Its Id and stored target model come from the
 * generated partial half of init.
 */
namespace SOLNONEX.FatturazioneElettronica.CF
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class init : DbMigration
    {
        public override void Up()
        {
            // Only ID is declared non-nullable, so every other column, including the date and the
            // flag, accepts null.
            CreateTable(
                "dbo.FE_Documenti",
                c => new
                    {
                        ID = c.Guid(nullable: false),
                        ID_Documento = c.String(maxLength: 16),
                        Tipo_Documento = c.String(maxLength: 4),
                        Numero_Documento = c.String(maxLength: 16),
                        Data_Documneto = c.DateTime(),
                        Mastro = c.String(maxLength: 4),
                        Codice_intestatario = c.String(maxLength: 8),
                        Documento = c.Binary(),
                        F_Trasmesso = c.Boolean(),
                        Esito = c.String(maxLength: 500),
                    })
                .PrimaryKey(t => t.ID);
        }
        
        public override void Down()
        {
            // Dropping the table also discards every stored document row.
            DropTable("dbo.FE_Documenti");
        }
    }
}
