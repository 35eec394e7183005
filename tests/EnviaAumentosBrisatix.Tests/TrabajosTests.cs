/*
 * Runs each job of the program end to end, chained as FrmPrincipal chains them: load a sheet, read
 * it back as records, convert it to clients, send through MailService to the local SMTP server,
 * and export results. xUnit creates one ServidorSmtp for the whole class and a new test instance
 * per test, whose constructor empties the server's list. Each test therefore sees only its own
 * letters. Letters are checked after MimeKit parses them, so assertions look at addresses, decoded
 * HTML and MIME parts rather than raw text.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using ClosedXML.Excel;
using MimeKit;
using Xunit;

namespace Alpha.EnviaAumentosBrisatix.Tests
{
    using Alpha.EnviaAumentosBrisatix.Entidades;

    /// <summary>
    /// Un test por trabajo del programa, unidos como los une FrmPrincipal.
    /// </summary>
    public class TrabajosTests : IClassFixture<ServidorSmtp>
    {
        private readonly ServidorSmtp servidor;

        static TrabajosTests()
        {
            // Sin bucle de mensajes, el contexto de WinForms que instala una grilla nunca
            // retomaría el await del test.
            WindowsFormsSynchronizationContext.AutoInstall = false;
        }

        public TrabajosTests(ServidorSmtp servidor)
        {
            this.servidor = servidor;
            // The fixture is shared across tests, so letters from the previous test are cleared
            // before this one runs.
            servidor.Vaciar();
        }

        [Fact]
        public void Cargar_LeeLaHojaYDaLosRegistrosPorPosicion()
        {
            var registros = ExcelLoader.ObtenerListaDesdeGrid(Hoja.Cargar(Hoja.Aumentos));

            Assert.Equal(3, registros.Count);
            var r = registros[0];
            // Fields come out as text by column position, and the decimal is compared as the
            // current culture prints it.
            Assert.Equal(new[] { "1", "101", "Pérez & Cía", "1", "C1", "Sistema Aduana", "10000", 12345.5.ToString(), "ana@perez.test; no es un mail" },
                new[] { r.ID, r.NCLIENTE, r.CLIENTE, r.Cantidad, r.Capitulo, r.NombreCapitulo, r.TotalAnterior, r.TotalNuevo, r.Mail });
            Assert.Equal("", registros[2].Mail);
        }

        [Fact]
        public async Task Enviar_UnaCartaPorDireccionYUnResultadoPorDestinatario()
        {
            var clientes = FrmPrincipal.ConvertirAClientes(ExcelLoader.ObtenerListaDesdeGrid(Hoja.Cargar(Hoja.Aumentos)), "1 de enero de 2027");
            var resultados = new List<MailService.SendResult>();
            foreach (var cliente in clientes)
                resultados.AddRange(await MailService.EnviarPorClienteAsync(cliente, MailService.ComposeDefault));

            // There are four results for three addresses and one empty client. The valid addresses
            // are sent, and the invalid text fails and appears trimmed. The client with no Mail
            // gets a single result with an empty recipient.
            Assert.Equal(new[] { "ana@perez.test|True|", "no es un mail|False|Email inválido", "luis@perez.test|True|", "|False|Sin EmailsCobranza" },
                resultados.Select(r => r.Destinatario + "|" + r.Enviado + "|" + r.Error));
            var cartas = servidor.Cartas;
            // Only the two valid addresses reach the server, one letter each, in send order.
            Assert.Equal(new[] { "ana@perez.test", "luis@perez.test" }, cartas.Select(m => m.To.Mailboxes.Single().Address));
            string cuerpo = WebUtility.HtmlDecode(cartas[0].HtmlBody);
            Assert.Contains("Estimado cliente<br/>Pérez & Cía", cuerpo);
            Assert.Contains("a partir del <strong>1 de enero de 2027</strong>", cuerpo);
            // The 12345.5 from the sheet appears with dot thousands and comma decimals.
            Assert.Contains("$ 12.345,50", cuerpo);
        }

        [Fact]
        public async Task Enviar_ConImagenDePie_LaIncrustaPorContentId()
        {
            string imagen = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".png");
            // The test only compares these bytes with what the server received.
            var bytes = new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A };
            File.WriteAllBytes(imagen, bytes);
            try
            {
                // A single valid address gives exactly one result and one letter.
                Assert.True((await MailService.EnviarPorClienteAsync(Cliente("ana@perez.test"), MailService.ComposeDefault, imagen)).Single().Enviado);
            }
            finally
            {
                File.Delete(imagen);
            }

            var carta = servidor.Cartas.Single();
            // The HTML refers to the image by content id, and the part with that id must carry the
            // file's bytes as image/png.
            Assert.Contains("<img src=\"cid:moa-footer-image\"", carta.HtmlBody);
            var parte = carta.BodyParts.OfType<MimePart>().Single(p => p.ContentId == "moa-footer-image");
            Assert.Equal("image/png", parte.ContentType.MimeType);
            var contenido = new MemoryStream();
            parte.Content.DecodeTo(contenido);
            Assert.Equal(bytes, contenido.ToArray());
        }

        [Fact]
        public async Task Cancelar_NoEnviaNada()
        {
            using (var cts = new CancellationTokenSource())
            {
                // The token is cancelled before the call, so the send must throw and no letter may
                // arrive. ThrowsAnyAsync also accepts derived types such as TaskCanceledException.
                cts.Cancel();
                await Assert.ThrowsAnyAsync<OperationCanceledException>(
                    () => MailService.EnviarPorClienteAsync(Cliente("ana@perez.test", "luis@perez.test"), MailService.ComposeDefault, null, cts.Token));
            }
            Assert.Empty(servidor.Cartas);
        }

        [Fact]
        public void Exportar_EscribeLasColumnasVisiblesConSusTipos()
        {
            // The grid is built by hand. Its hidden column checks that export skips invisible
            // columns, which shifts Error from the fourth column to the third.
            var grid = new DataGridView();
            grid.Columns.Add("colCliente", "Cliente");
            grid.Columns.Add("colOculta", "Oculta");
            grid.Columns.Add(new DataGridViewCheckBoxColumn { Name = "colEnviado", HeaderText = "Enviado" });
            grid.Columns.Add("colError", "Error");
            grid.Columns["colOculta"].Visible = false;
            grid.Rows.Add("Pérez & Cía", "x", true, null);
            grid.Rows.Add("Comex Sur", "x", false, "Sin EmailsCobranza");
            string ruta = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xlsx");

            ExcelLoader.ExportarAExcel(grid, ruta);

            using (var wb = new XLWorkbook(ruta))
            {
                var ws = wb.Worksheet(1);
                Assert.Equal(new[] { "Cliente", "Enviado", "Error" }, ws.Row(1).CellsUsed().Select(c => c.GetString()));
                // One header row plus two data rows.
                Assert.Equal(3, ws.LastRowUsed().RowNumber());
                // The checkbox value must be written as a boolean cell, not as text.
                Assert.Equal(XLDataType.Boolean, ws.Cell(2, 2).DataType);
                Assert.True(ws.Cell(2, 2).GetBoolean());
                Assert.Equal("Sin EmailsCobranza", ws.Cell(3, 3).GetString());
            }
            File.Delete(ruta);
        }

        private static Cliente Cliente(params string[] emails)
        {
            // One chapter and the given addresses are enough for a letter without loading a sheet.
            return new Cliente
            {
                Nombre = "Pérez & Cía",
                FechaAumento = "1 de enero de 2027",
                Abonos = new List<Capitulos> { new Capitulos { Nombre = "Sistema Aduana", AbonoAnterior = 100m, AbonoAumento = 120m } },
                EmailsCobranza = emails.ToList()
            };
        }
    }
}
