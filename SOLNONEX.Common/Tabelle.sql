-- The company tables and columns that FunzioniDoc reads, for SQL Server and for the SQLite stand-in.
CREATE TABLE [Propietà documenti] ([Tipo Documento] NVARCHAR(10), Griglia NVARCHAR(20), Contabile BIT);
CREATE TABLE TPagamenti (Codice NVARCHAR(10), Tipo NVARCHAR(10));
CREATE TABLE Range (IDProdotto NVARCHAR(30), Prezzo FLOAT, Pr FLOAT, DataValidità DATETIME);
CREATE TABLE Anagrafica (Mastro NVARCHAR(4), Codice NVARCHAR(8), Provvigione FLOAT, Sconto NVARCHAR(30));
CREATE TABLE Documenti ([Codice Numerazione] NVARCHAR(10), Anno INT, [Numero Documento] NVARCHAR(16));
CREATE TABLE [Tabella IVA] ([Codice IVA] NVARCHAR(10), [Aliquota IVA] FLOAT, Esenzione BIT);
CREATE TABLE Prodotti ([Codice Prodotto] NVARCHAR(30), CodeBar NVARCHAR(13), [Peso Unitario] FLOAT, [Prezzo Vendita] FLOAT, [Prezzo Acquisto] FLOAT,
    ListinoTabellare BIT, Tab_Mis_L BIT, Tab_Mis_H BIT, Tab_Mis_SP BIT);
CREATE TABLE Tabella_H (IDProdotto NVARCHAR(30), Misura FLOAT);
CREATE TABLE Tabella_L (IDProdotto NVARCHAR(30), Misura FLOAT);
CREATE TABLE Tabella_SP (IDProdotto NVARCHAR(30), Misura FLOAT);
CREATE TABLE CG_Prima_Nota (Anno INT, Partita NVARCHAR(30), Contropartita NVARCHAR(20));
CREATE TABLE App_Contropartite (Anno INT, Contropartitanew NVARCHAR(20));
CREATE TABLE [dettaglio Documenti] ([Numero Interno] NVARCHAR(20), IDTipoRigo NVARCHAR(10), [Codice Prodotto] NVARCHAR(30), [Codice IVA] NVARCHAR(10),
    Quantità FLOAT, Colli FLOAT, Importo FLOAT);
CREATE TABLE Listino ([Codice Listino] NVARCHAR(10), [Codice Prodotto] NVARCHAR(30), [Prezzo al Pubblico] FLOAT);
CREATE TABLE DettaglioListinoAcquisti ([Codice Listino] NVARCHAR(10), [Codice Prodotto] NVARCHAR(30), Prezzo FLOAT);
CREATE TABLE DettaglioListinoTB (IDListino NVARCHAR(10), IDProdotto NVARCHAR(30), H FLOAT, L FLOAT, SP FLOAT, Prezzo FLOAT);
CREATE TABLE ScontiXProdotti (Mastro NVARCHAR(4), Codice NVARCHAR(8), IDProdotto NVARCHAR(30), Sconto NVARCHAR(30), Misura_Minima FLOAT);
CREATE TABLE ScontiXSottoCategoria (Mastro NVARCHAR(4), Codice NVARCHAR(8), IDSottoCategoria NVARCHAR(10), Sconto NVARCHAR(30), Misura_Minima FLOAT);
CREATE TABLE ScontiXCategoria (Mastro NVARCHAR(4), Codice NVARCHAR(8), IDCategoria NVARCHAR(10), Sconto NVARCHAR(30), Misura_Minima FLOAT);
CREATE TABLE MG_Tipo_Colli (ID NVARCHAR(10), Peso FLOAT);
