/*
 * Entity for the FE_Documenti table that holds one document's identifiers, date, raw bytes and
 * transmission outcome. Its StringLength limits match the column max lengths that the init
 * migration creates.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Data.Entity;

namespace SOLNONEX.FatturazioneElettronica.CF.DATA
{
    public class FE_Documenti
    {
        /// <summary>
        /// By convention a Guid property named ID becomes the primary key, which init also
        /// declares.
        /// </summary>
        public Guid ID { get; set; }
        [StringLength(16)]
        public string ID_Documento { get; set; }
        [StringLength(4)]
        public string Tipo_Documento { get; set; }
        [StringLength(16)]
        public string Numero_Documento { get; set; }
        public DateTime? Data_Documneto { get; set; }
        [StringLength(4)]
        public string Mastro { get; set; }
        [StringLength(8)]
        public string Codice_intestatario { get; set; }
        /// <summary>
        /// This property has no length attribute, so init maps it to an unbounded binary column.
        /// </summary>
        public byte[] Documento { get; set; }
        public bool? F_Trasmesso { get; set; }
        [StringLength(500)]
        public string Esito { get; set; }
    }
}
