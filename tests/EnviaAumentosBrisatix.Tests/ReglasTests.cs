/*
 * Checks the rules the end-to-end tests rely on, without an SMTP server: how ExcelLoader names
 * columns and skips rows, what the HTML letter from MailService.ComposeDefault contains, and how
 * ConvertirAClientes groups rows and reports bad numbers. Totals are read out of the HTML with a
 * regular expression, not parsed as a document.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Xunit;

namespace Alpha.EnviaAumentosBrisatix.Tests
{
    using Alpha.EnviaAumentosBrisatix.Entidades;

    /// <summary>
    /// Las reglas en que se apoyan los trabajos: la carga de la hoja, la carta y la conversión a clientes.
    /// </summary>
    public class ReglasTests
    {
        [Fact]
        public void Carga_SaltaFilasVacias_NombraEncabezadosRepetidosYVacios_YEscribeFechasSinHora()
        {
            var grid = Hoja.Cargar(
                new object[] { "Total", "Total", "", "Fecha" },
                new object[] { "a", 1, 2, new DateTime(2027, 1, 1) },
                new object[] { "  ", "", null, "" },
                new object[] { "b", 3, 4, new DateTime(2027, 1, 1, 9, 30, 0) });

            // A repeated header gets its occurrence number and a blank one gets its 1-based
            // position. The whitespace-only row is skipped, leaving two rows.
            Assert.Equal(new[] { "Total", "Total (2)", "Columna 3", "Fecha" }, grid.Columns.Cast<DataGridViewColumn>().Select(c => c.Name));
            Assert.Equal(2, grid.Rows.Count);
            // A date with no time of day becomes date-only text. The second date carries a time
            // and must keep it.
            Assert.Equal("2027-01-01", grid.Rows[0].Cells[3].Value);
            Assert.NotEqual("2027-01-01", grid.Rows[1].Cells[3].Value);
            Assert.Equal("b", grid.Rows[1].Cells[0].Value);
        }

        [Fact]
        public void Carta_TablasConGuionParaCero_TotalYSinAbonos_ConElNombreCodificado()
        {
            var cliente = new Cliente
            {
                Nombre = "<b>Pérez</b>",
                FechaAumento = "1/1/2027",
                Abonos = new List<Capitulos>
                {
                    new Capitulos { Id = "C1", Nombre = "Sistema Aduana", AbonoAnterior = 0m, AbonoAumento = 1000.5m },
                    new Capitulos { Id = "C2", Nombre = "", AbonoAnterior = 200m, AbonoAumento = 300m }
                }
            };

            string html = MailService.ComposeDefault(cliente).HtmlBody;

            // The name must arrive HTML-encoded, with the accented letter as a numeric entity, so
            // no tag from the data survives.
            Assert.Contains("&lt;b&gt;P&#233;rez&lt;/b&gt;", html);
            Assert.DoesNotContain("<b>", html);
            // A zero amount prints as a dash, and a chapter with an empty name falls back to its
            // Id.
            Assert.Contains(">—</td>", html);
            Assert.Contains(">C2</td>", html);
            // Each table's TOTAL sums one column: previous 0 + 200 = 200 and new 1000.5 + 300 =
            // 1300.5. Both print with dot thousands and comma decimals.
            Assert.Equal(new[] { "$ 200,00", "$ 1.300,50" }, Totales(html));
            Assert.DoesNotContain("Sin abonos.", html);

            string vacia = MailService.ComposeDefault(new Cliente { Nombre = "Comex Sur" }).HtmlBody;
            // With no chapters, both tables say so and both totals fall back to the dash.
            Assert.Equal(2, Regex.Matches(vacia, "Sin abonos.").Count);
            Assert.Equal(new[] { "—", "—" }, Totales(vacia));
        }

        [Fact]
        public void Conversion_AgrupaPorClienteEnOrden_YSeparaMailsPorPuntoYComaYComa()
        {
            var registros = new List<RegistroAumento>
            {
                Registro("1", "102", "10", "a@x.test; b@x.test"),
                Registro("2", "101", "20", "c@x.test"),
                Registro("3", "102", 30.5m.ToString(), "d@x.test,e@x.test"),
            };

            var clientes = FrmPrincipal.ConvertirAClientes(registros, "1/1/2027");

            // Keys 102, 101, 102 yield two clients in first-seen order.
            Assert.Equal(new[] { 102, 101 }, clientes.Select(c => c.Id));
            Assert.Equal(new[] { 10m, 30.5m }, clientes[0].Abonos.Select(a => a.AbonoAnterior));
            // These are the addresses from both 102 rows, split on either separator. They are
            // trimmed because the split keeps the space after ';'.
            Assert.Equal(new[] { "a@x.test", "b@x.test", "d@x.test", "e@x.test" }, clientes[0].EmailsCobranza.Select(m => m.Trim()));
            Assert.Equal("1/1/2027", clientes[1].FechaAumento);

            registros.Add(Registro("4", "103", "diez", "f@x.test"));
            // Cantidad is "1", so TotalAnterior is the first field to fail, and the message must
            // name it.
            var error = Assert.Throws<FormatException>(() => FrmPrincipal.ConvertirAClientes(registros, "1/1/2027"));
            Assert.Contains("TotalAnterior", error.Message);
        }

        private static IEnumerable<string> Totales(string html)
        {
            // Captures the text of the cell right after each TOTAL cell, one per table.
            return Regex.Matches(html, @"TOTAL</td>\s*<td[^>]*>([^<]*)</td>").Cast<Match>().Select(m => m.Groups[1].Value);
        }

        private static RegistroAumento Registro(string id, string nCliente, string totalAnterior, string mail)
        {
            // TotalNuevo copies TotalAnterior, so a bad value breaks both amount fields at once.
            return new RegistroAumento
            {
                ID = id, NCLIENTE = nCliente, CLIENTE = "Cliente " + nCliente, Cantidad = "1", Capitulo = "C" + id,
                NombreCapitulo = "Capítulo " + id, TotalAnterior = totalAnterior, TotalNuevo = totalAnterior, Mail = mail
            };
        }
    }
}
