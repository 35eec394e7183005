using ClosedXML.Excel;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;

namespace Alpha.EnviaAumentosBrisatix
{
    using Alpha.EnviaAumentosBrisatix.Entidades;
    /// <summary>
    /// Helpers estáticos para trabajar con archivos Excel (.xlsx) usando ClosedXML:
    /// - Cargar un rango/hoja a un DataGridView sin errores de lectura.
    /// - Exportar el contenido de un DataGridView a un Excel .xlsx.
    /// - Convertir un DataGridView a una lista de objetos de un modelo (RegistroAumento).
    /// </summary>
    public static class ExcelLoader
    {
        /// <summary>
        /// Carga un archivo Excel en un DataGridView.
        /// Todas las celdas se leen como texto.
        /// </summary>
        /// <param name="filePath">Ruta del archivo .xlsx.</param>
        /// <param name="grid">DataGridView destino.</param>
        /// <param name="sheetName">Nombre de la hoja. Si es null/empty, se usa la primera hoja.</param>
        /// <param name="firstRowAsHeader">Si es true, la 1ª fila de la hoja se toma como encabezado.</param>
        /// <param name="trimValues">Aplica Trim() a los valores leídos como texto.</param>
        public static void LoadExcelToDataGridView(
            string filePath,
            DataGridView grid,
            string sheetName = null,
            bool firstRowAsHeader = true,
            bool trimValues = true)
        {
            if (string.IsNullOrWhiteSpace(filePath)) throw new ArgumentException("Ruta de archivo inválida.", nameof(filePath));
            if (grid == null) throw new ArgumentNullException(nameof(grid));

            using (var wb = new XLWorkbook(filePath))
            {
                // Elegir hoja
                IXLWorksheet ws = !string.IsNullOrWhiteSpace(sheetName)
                    ? wb.Worksheets.FirstOrDefault(x => string.Equals(x.Name, sheetName, StringComparison.OrdinalIgnoreCase))
                    : wb.Worksheets.FirstOrDefault();

                if (ws == null)
                    throw new InvalidOperationException($"No se encontró la hoja '{sheetName ?? "(primera)"}'.");

                // Rango usado (si está vacío, limpiar la grilla)
                var used = ws.RangeUsed();
                if (used == null)
                {
                    // An empty sheet clears the grid and returns before any column or grid setting
                    // is applied.
                    grid.DataSource = null;
                    return;
                }

                // Bordes del rango usado
                int r1 = used.FirstRowUsed().RowNumber();
                // The bounds come from the used range, so leading empty rows and columns are
                // skipped; c1 may be greater than 1, and every column index is taken relative to
                // it.
                int r2 = used.LastRowUsed().RowNumber();
                int c1 = used.FirstColumnUsed().ColumnNumber();
                int c2 = used.LastColumnUsed().ColumnNumber();

                // DataTable con columnas string (evita errores de tipo en el grid)
                var dt = new DataTable(ws.Name);

                int firstDataRow;
                if (firstRowAsHeader)
                {
                    // Encabezados desde la primera fila
                    for (int c = c1; c <= c2; c++)
                    {
                        string header = ws.Cell(r1, c).GetString();
                        if (trimValues) header = header?.Trim();
                        // A blank header gets a positional name such as "Columna 3", because a
                        // DataTable column needs a non-empty, unique name.
                        if (string.IsNullOrEmpty(header))
                            header = $"Columna {c - c1 + 1}";

                        // Evitar nombres duplicados
                        string baseName = header;
                        int suffix = 1;
                        while (dt.Columns.Contains(header))
                        {
                            // The suffix starts at 2, so a repeated "Total" becomes "Total (2)",
                            // then "Total (3)"; the loop keeps going until the name is free in the
                            // table.
                            header = $"{baseName} ({++suffix})";
                        }

                        dt.Columns.Add(header, typeof(string));
                    }
                    // With a header row, data starts one row below the first used row; without it,
                    // the first used row is data too.
                    firstDataRow = r1 + 1;
                }
                else
                {
                    for (int c = c1; c <= c2; c++)
                        dt.Columns.Add($"Columna {c - c1 + 1}", typeof(string));
                    firstDataRow = r1;
                }

                // Filas (todo como texto)
                for (int r = firstDataRow; r <= r2; r++)
                {
                    // One text slot for each column from c1 to c2, so the row always matches the
                    // column count of the table.
                    var cells = new string[c2 - c1 + 1];
                    bool anyValue = false;

                    for (int c = c1; c <= c2; c++)
                    {
                        var cell = ws.Cell(r, c);

                        string text;
                        // A date cell with a zero time of day is written as yyyy-MM-dd, so pure
                        // dates show no midnight time; a date that carries a time falls through to
                        // GetString.
                        if (cell.DataType == XLDataType.DateTime && cell.GetDateTime().TimeOfDay == TimeSpan.Zero)
                            text = cell.GetDateTime().ToString("yyyy-MM-dd");   // <-- solo fecha
                        else
                            text = cell.GetString();

                        if (trimValues) text = text?.Trim();
                        cells[c - c1] = text;
                        // A row counts as data only if at least one cell has non-blank text; rows
                        // that are only whitespace are dropped below, so the table can hold fewer
                        // rows than the sheet.
                        if (!string.IsNullOrWhiteSpace(text)) anyValue = true;
                    }

                    // NO insertar filas totalmente vacías
                    if (!anyValue) continue;

                    dt.Rows.Add(cells);
                }

                // Volcar a la grilla
                grid.AutoGenerateColumns = true;
                grid.DataSource = dt;

                // Que parezca un reporte legible, no editable
                grid.ReadOnly = true;
                grid.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
                grid.MultiSelect = false;
                // AllCells sizing measures every cell, so large sheets can take noticeably longer
                // to show.
                grid.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.AllCells;
                grid.AllowUserToAddRows = false;
                grid.AllowUserToDeleteRows = false;
            }
        }

        // Helper local: leer texto de una celda (null si la columna no existe en esta fila)
        private static string GetCellText(DataGridViewRow row, int index)
        {
            if (index < 0) return null;
            // A sheet with fewer than nine used columns yields null here rather than an index
            // error, so short rows still produce a record with the missing fields left null.
            if (index >= row.DataGridView.Columns.Count) return null; // columna inexistente

            return row.Cells[index].Value?.ToString()?.Trim();
        }

        public static List<RegistroAumento> ObtenerListaDesdeGrid(DataGridView grid)
        {
            var lista = new List<RegistroAumento>();

            foreach (DataGridViewRow row in grid.Rows)
            {
                // With AllowUserToAddRows off after loading there is no new row, but the check
                // keeps this safe for grids set up another way.
                if (row.IsNewRow) continue; // saltar fila vacía del final

                // Columns are mapped by position, not by header text: column 0 is ID, columns 1 to
                // 7 are the customer and chapter fields, column 8 is Mail. Reordering the sheet's
                // columns silently shifts every field.
                var reg = new RegistroAumento
                {
                    // Mapear por índice de columna (0,1,2,...)
                    Mail = GetCellText(row, 8),
                    NCLIENTE = GetCellText(row, 1),
                    CLIENTE = GetCellText(row, 2),
                    Cantidad = GetCellText(row, 3),
                    Capitulo = GetCellText(row, 4),
                    NombreCapitulo = GetCellText(row, 5),
                    TotalAnterior = GetCellText(row, 6),
                    TotalNuevo = GetCellText(row, 7),
                    ID = GetCellText(row, 0),
                };

                lista.Add(reg);
            }

            return lista;
        }
        /// <summary>
        /// Exporta el contenido visible de un DataGridView a un archivo Excel (.xlsx) usando ClosedXML.
        /// </summary>
        /// <param name="dgv">DataGridView de origen.</param>
        /// <param name="filePath">Ruta completa del archivo de salida (.xlsx).</param>
        public static void ExportarAExcel(DataGridView dgv, string filePath)
        {
            using (var wb = new XLWorkbook())
            {
                var ws = wb.Worksheets.Add("Datos");

                // Encabezados (solo columnas visibles)
                int colOut = 1;
                foreach (DataGridViewColumn col in dgv.Columns)
                {
                    if (!col.Visible) continue;
                    ws.Cell(1, colOut).Value = col.HeaderText;
                    ws.Cell(1, colOut).Style.Font.Bold = true;
                    colOut++;
                }

                // Contenido
                int rowOut = 2;
                foreach (DataGridViewRow row in dgv.Rows)
                {
                    if (row.IsNewRow) continue; // Omitir fila nueva del DataGridView

                    colOut = 1;
                    // Only visible columns are exported, in the same order as the headers, so colOut
                    // stays lined up with the header row.
                    foreach (DataGridViewColumn col in dgv.Columns)
                    {
                        if (!col.Visible) continue;

                        // Cells are read by the column's Index, not by the output position, because
                        // hidden columns are skipped in colOut but still take up an index.
                        var val = row.Cells[col.Index].Value;
                        var cell = ws.Cell(rowOut, colOut);

                        // Dates, booleans and numbers keep their native Excel type; any other value,
                        // including null, is written as text, with null becoming an empty string.
                        if (val is DateTime dt) cell.Value = dt;
                        else if (val is bool b) cell.Value = b;
                        else if (val is double || val is float || val is decimal)
                            cell.Value = Convert.ToDouble(val);
                        else if (val is int || val is long || val is short)
                            cell.Value = Convert.ToInt64(val);
                        else cell.Value = val?.ToString() ?? string.Empty;

                        colOut++;
                    }
                    rowOut++;
                }

                // Ajuste de ancho de columnas
                ws.Columns().AdjustToContents();

                // Guardado
                wb.SaveAs(filePath);
            }
        }
    }
}
