/*
 * Builds test spreadsheets the way a user's file reaches the program. Each row array is written to
 * a temporary workbook with ClosedXML, loaded through ExcelLoader into a new DataGridView, and the
 * file is then deleted. The assembly attribute makes all tests in the assembly run one at a time.
 */
using System;
using System.IO;
using System.Windows.Forms;
using ClosedXML.Excel;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Alpha.EnviaAumentosBrisatix.Tests
{
    /// <summary>
    /// Escribe una hoja .xlsx con ClosedXML y la carga en una grilla con ExcelLoader.
    /// </summary>
    internal static class Hoja
    {
        /// <summary>
        /// The first row is the header. The two 101 rows form one client, one mail cell mixes a
        /// valid and an invalid address, and the last client has none.
        /// </summary>
        public static readonly object[][] Aumentos =
        {
            new object[] { "ID", "NCLIENTE", "CLIENTE", "Cantidad", "Capitulo", "NombreCapitulo", "TotalAnterior", "TotalNuevo", "Mail" },
            new object[] { 1, 101, "Pérez & Cía", 1, "C1", "Sistema Aduana", 10000, 12345.5, "ana@perez.test; no es un mail" },
            new object[] { 2, 101, "Pérez & Cía", 2, "C2", "Módulo Exportación", 0, 1500, "luis@perez.test" },
            new object[] { 3, 102, "Comex Sur", 1, "C1", "Sistema Aduana", 8000, 9600, "" },
        };

        public static DataGridView Cargar(params object[][] filas)
        {
            string ruta = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xlsx");
            using (var wb = new XLWorkbook())
            {
                var ws = wb.AddWorksheet("Hoja1");
                for (int r = 0; r < filas.Length; r++)
                    for (int c = 0; c < filas[r].Length; c++)
                        ws.Cell(r + 1, c + 1).Value = XLCellValue.FromObject(filas[r][c]);
                wb.SaveAs(ruta);
            }
            // Fuera de un formulario la grilla necesita su propio BindingContext para crear las filas.
            var grid = new DataGridView { BindingContext = new BindingContext() };
            ExcelLoader.LoadExcelToDataGridView(ruta, grid);
            File.Delete(ruta);
            return grid;
        }
    }
}
