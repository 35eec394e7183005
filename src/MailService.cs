/*
 * Sends the price-increase notice by email, one client per call. EnviarPorClienteAsync reads SMTP
 * settings from app configuration and cleans up the client's collection addresses. It calls the
 * supplied compose function once, then sends a separate message to each address over a single
 * SmtpClient. Each outcome becomes a SendResult rather than an exception. ComposeDefault is a
 * ready-made compose function: it renders an HTML letter with two BuildTable tables of current and
 * new amounts per line, formatted by FormatMoney in the es-AR culture and escaped by Encode. An
 * optional image file can be embedded below the body as an inline CID resource.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Mail;
using System.Net.Mime;
using System.Threading.Tasks;
using System.Configuration;
using System.Threading;
using System.Text;
using System.Globalization;

namespace Alpha.EnviaAumentosBrisatix
{
    public static class MailService
    {
        /// <summary>
        /// Envía un correo por CLIENTE a todos sus EmailsCobranza.
        /// compose(cliente) devuelve Subject y HtmlBody específicos del cliente.
        /// Si inlineImagePath se indica y existe, se incrusta como imagen CID.
        /// </summary>
        public static async Task<IReadOnlyList<SendResult>> EnviarPorClienteAsync(
            Entidades.Cliente cliente,
            Func<Entidades.Cliente, EmailContent> compose,
            string inlineImagePath = null,
            CancellationToken ct = default(CancellationToken)
        )
        {
            // Settings are read on every call, before the argument checks. Convert turns a missing
            // SmtpPort into 0 and a missing UseSsl into false, while non-numeric or non-boolean
            // text throws FormatException here.
            string SmtpHost  = ConfigurationManager.AppSettings["SmtpHost"];
            int SmtpPort     = Convert.ToInt32(ConfigurationManager.AppSettings["SmtpPort"]);
            string SmtpUser  = ConfigurationManager.AppSettings["SmtpUser"];
            string SmtpPass  = ConfigurationManager.AppSettings["SmtpPass"];
            string FromEmail = ConfigurationManager.AppSettings["FromEmail"];
            string FromName  = ConfigurationManager.AppSettings["FromName"];
            bool UseSsl      = Convert.ToBoolean(ConfigurationManager.AppSettings["UseSsl"]);

            // Both checks run before any address filtering or composing, so a null argument fails
            // before any result or message is produced.
            if (cliente == null)   throw new ArgumentNullException("cliente");
            if (compose == null)   throw new ArgumentNullException("compose"); // C# 7.3: evitar throw expression

            var results = new List<SendResult>();

            var destinatarios = (cliente.EmailsCobranza?? new List<string>())
                .Where(e => !string.IsNullOrWhiteSpace(e))
                .Select(e => e.Trim())
                .Distinct(StringComparer.OrdinalIgnoreCase)
                .ToList();

            // With no usable address, this returns one failure entry whose Destinatario is null,
            // and compose is never called, so the client still appears in the results.
            if (destinatarios.Count == 0)
            {
                results.Add(new SendResult
                {
                    ClienteNombre = cliente.Nombre?? "(sin nombre)",
                    Destinatario  = null,
                    Enviado       = false,
                    Error         = "Sin EmailsCobranza"
                });
                return results;
            }

            // Contenido putativo del EMAIL 
            EmailContent content = compose(cliente);

            // Nunca dejar nulo
            string HtmlBody = content.HtmlBody?? string.Empty;


            // One SmtpClient serves every recipient of this client and is disposed after the loop.
            // Every message reuses the subject and body that were composed once above.
            using (var smtp = new SmtpClient(SmtpHost, SmtpPort))
            {
                #region "Configurar cliente SMTP PARA AUMENTOS"
                smtp.EnableSsl   = UseSsl;
                smtp.Credentials = new NetworkCredential(SmtpUser, SmtpPass);
                smtp.DeliveryMethod = SmtpDeliveryMethod.Network;
                // Timeout governs the synchronous Send used below, so a stalled server fails only
                // that recipient, through the SmtpException handler.
                smtp.Timeout = 30000; // 30s
                #endregion "Configurar cliente SMTP PARA AUMENTOS"

                foreach (var email in destinatarios)
                {
                    // Cancellation is checked only between recipients, outside the try, so the
                    // exception reaches the caller and the results gathered so far are not
                    // returned.
                    ct.ThrowIfCancellationRequested();

                    try
                    {
                        // A fresh MailMessage per address keeps each To list to a single
                        // recipient. Disposing it also releases the alternate view and the linked
                        // image file.
                        using (var msg = new MailMessage())   
                        {
                            msg.From = new MailAddress(FromEmail, FromName, Encoding.UTF8);
                            msg.Subject = content.Subject?? string.Empty;

                            // Codificación, CRÍTICO para acentos y eñes!.
                            msg.SubjectEncoding = Encoding.UTF8;
                            msg.BodyEncoding    = Encoding.UTF8;

                            msg.IsBodyHtml = true;

                            // Destinatario
                            try
                            {
                                // MailAddress throws FormatException for a malformed address. That
                                // recipient is recorded as invalid and skipped, and the remaining
                                // addresses are still tried.
                                msg.To.Add(new MailAddress(email));
                            }
                            catch (FormatException)
                            {
                                results.Add(new SendResult
                                {
                                    ClienteNombre = cliente.Nombre?? "(sin nombre)",
                                    Destinatario  = email,
                                    Enviado       = false,
                                    Error         = "Email inválido"
                                });
                                continue;
                            }

                            // Si hay imagen incrustable (CID), armamos AlternateView. Si no, Body normal.
                            if (!string.IsNullOrWhiteSpace(inlineImagePath) && File.Exists(inlineImagePath))
                            {
                                // The image tag's cid value must equal the ContentId set on the
                                // LinkedResource below, or mail clients cannot resolve the
                                // picture.
                                var htmlConImagen = new StringBuilder(HtmlBody)
                                    .AppendLine("<div style=\"margin-top:16px;text-align:center;\">")
                                    .AppendLine("  <img src=\"cid:moa-footer-image\" alt=\"\" style=\"display:inline-block;max-width:100%;height:auto;border:0;\"/>")
                                    .AppendLine("</div>")
                                    .ToString();

                                // The HTML view carries the full content, including the footer, so
                                // the image can travel as a related part attached to it.
                                var htmlView = AlternateView.CreateAlternateViewFromString(htmlConImagen, Encoding.UTF8, "text/html");
                                // The resource is built from the file path, with its content type
                                // chosen from the file extension by GetImageContentType.
                                var lr = new LinkedResource(inlineImagePath, GetImageContentType(inlineImagePath))
                                {
                                    ContentId = "moa-footer-image",
                                    TransferEncoding = TransferEncoding.Base64
                                };
                                // Name labels the part with the bare file name. MediaType comes
                                // from the same extension map, so "logo.JPG" ends up as image/jpeg
                                // after lower-casing.
                                lr.ContentType.Name      = Path.GetFileName(inlineImagePath);
                                lr.ContentType.MediaType = GetImageMediaType(inlineImagePath);
                                htmlView.LinkedResources.Add(lr);

                                msg.AlternateViews.Add(htmlView);
                                // Mono manda una vista única sin Body como cuerpo simple y pierde la
                                // imagen; con Body vacío arma el multipart. .NET ignora un Body vacío.
                                msg.Body = string.Empty;
                            }
                            else
                            {
                                // Without a usable image, the composed HTML is sent as the plain
                                // body with no footer.
                                msg.Body = HtmlBody;
                            }

                            // ConfigureAwait(false) lets the rest of the loop run off the UI
                            // thread. Send runs on the pool: Mono's SendMailAsync completes
                            // before it frees the client, so the next recipient's send failed.
                            await Task.Run(() => smtp.Send(msg)).ConfigureAwait(false);

                            // This is reached only when Send returns without throwing, giving one
                            // success entry per delivered address.
                            results.Add(new SendResult
                            {
                                ClienteNombre = cliente.Nombre?? "(sin nombre)",
                                Destinatario  = email,
                                Enviado       = true,
                                Error         = null
                            });
                        }
                    }
                    catch (SmtpException ex)
                    {
                        // Server or transport failures, including the timeout, are recorded with
                        // an "SMTP: " prefix, and the loop moves on to the next address.
                        results.Add(new SendResult
                        {
                            ClienteNombre = cliente.Nombre?? "(sin nombre)",
                            Destinatario  = email,
                            Enviado       = false,
                            Error         = "SMTP: " + ex.Message
                        });
                    }
                    catch (Exception ex)
                    {
                        // Any other failure, such as the image file being unreadable when the
                        // resource is built, is recorded with its raw message without stopping the
                        // loop.
                        results.Add(new SendResult
                        {
                            ClienteNombre = cliente.Nombre?? "(sin nombre)",
                            Destinatario  = email,
                            Enviado       = false,
                            Error         = ex.Message
                        });
                    }
                }
            }

            // Unless cancellation was thrown, this holds one entry per de-duplicated address, in
            // the order of that list.
            return results;
        }

        private static ContentType GetImageContentType(string path)
        {
            // Wraps the media-type string so that LinkedResource receives a ContentType object.
            return new ContentType(GetImageMediaType(path));
        }

        private static string GetImageMediaType(string path)
        {
            // Path.GetExtension returns null for a null path and an empty string when there is no
            // extension; both fall to the default case. For example, "footer.PNG" becomes ".png"
            // and maps to image/png.
            string ext = (Path.GetExtension(path)?? "").ToLowerInvariant();
            switch (ext)
            {
                case ".png":  return "image/png";
                case ".jpg":
                case ".jpeg": return "image/jpeg";
                case ".gif":  return "image/gif";
                case ".bmp":  return "image/bmp";
                case ".webp": return "image/webp"; // poco soportado por Outlook
                // Unrecognized extensions get the generic binary type, so the part is still
                // attached but may not render inline.
                default:      return "application/octet-stream";
            }
        }

        /// <summary>
        /// Compositor por defecto, usado si el formulario no define uno.
        /// </summary>
        public static EmailContent ComposeDefault(Entidades.Cliente c)
        {
            // es-AR uses "." for thousands and "," for decimals, so 1234.5 is shown as 1.234,50 in
            // the tables.
            var cul = CultureInfo.GetCultureInfo("es-AR");
            var sb  = new StringBuilder();

            // Capítulos
            var items = c.Abonos?? new List<Entidades.Capitulos>();
            // The date is shown exactly as stored, without parsing. It is escaped once here and
            // reused in the intro paragraph and the second heading.
            string fechaAumentoDisp = Encode(c.FechaAumento);

            sb.AppendLine("<!DOCTYPE html>");
            sb.AppendLine("<html>");
            sb.AppendLine("<body style=\"margin:0;padding:0;background:#f6f7fb;font-family:Segoe UI, Arial, sans-serif; color:#222; line-height:1.5;\">");
            sb.AppendLine("<table role=\"presentation\" cellpadding=\"0\" cellspacing=\"0\" border=\"0\" width=\"100%\"><tr><td align=\"center\" style=\"padding:24px;\">");
            sb.AppendLine("  <table role=\"presentation\" cellpadding=\"0\" cellspacing=\"0\" border=\"0\" width=\"640\" style=\"width:100%;max-width:640px;background:#ffffff;border:1px solid #e6e6e6;border-radius:8px;\">");
            sb.AppendLine("    <tr><td style=\"padding:24px;\">");
            // Encode turns a null name into an empty string, so the greeting line is still
            // well-formed.
            sb.AppendLine("      <p style=\"margin:0 0 12px 0;\">Estimado cliente<br/>" + Encode(c.Nombre) + "</p>");
            sb.AppendLine("      <p style=\"margin:0 0 12px 0;\"><strong>Modificación de abonos de Servicio: Sistemas para despachantes</strong></p>");
            sb.AppendLine("      <p style=\"margin:0 0 12px 0;\">En esta oportunidad nos ponemos en contacto con usted, para informarle que a partir del <strong>" + fechaAumentoDisp + "</strong> nuestros abonos mensuales tendrán un ajuste de valores.</p>");
            sb.AppendLine("      <p style=\"margin:0 0 20px 0;\">Es nuestra intención poder garantizar la calidad de nuestro servicio, mejorando nuestra infraestructura tecnológica, capacitar a nuestro personal, dando asistencia y solución a sus requerimientos.</p>");

            // Tabla 1: Abonos actuales
            sb.AppendLine("      <h3 style=\"margin:14px 0 8px 0; font-size:16px; color:#0f172a;\">Abonos actuales</h3>");
            // The first table lists AbonoAnterior. With dashWhenZero, zero amounts and a zero
            // total are shown as a dash instead of "$ 0,00".
            sb.AppendLine(BuildTable(items,
                "Concepto", "Importe",
                a => a.Nombre,
                a => a.AbonoAnterior,
                dashWhenZero: true,
                culture: cul));

            // Tabla 2: Aumentos mensuales
            sb.AppendLine("      <h3 style=\"margin:18px 0 8px 0; font-size:16px; color:#0f172a;\">Abonos Mensuales a partir del " + fechaAumentoDisp + "</h3>");
            // The second table walks the same list in the same order with AbonoAumento, so its
            // rows line up one for one with the first table.
            sb.AppendLine(BuildTable(items,
                "Concepto", "Importe",
                a => a.Nombre,     // <- mismo origen de datos
                a => a.AbonoAumento,
                dashWhenZero: true,
                culture: cul));

            // Cierre breve
            sb.AppendLine("      <p style=\"margin:14px 0 0 0;\">+ IVA 21%</p>");
            sb.AppendLine("      <p style=\"margin:4px 0 0 0;\">Muchas gracias por elegirnos.</p>");

            sb.AppendLine("    </td></tr>");
            sb.AppendLine("  </table>");
            sb.AppendLine("</td></tr></table>");
            sb.AppendLine("</body>");
            sb.AppendLine("</html>");

            // The subject is plain text, so the raw name is used here. A null name leaves only the
            // fixed prefix, and a null list of lines still renders both tables with a placeholder
            // row.
            return new EmailContent
            {
                Subject   = "Modificación de Abonos - " + c.Nombre,
                HtmlBody  = sb.ToString()
            };
        }

        /// <summary>
        /// Construye una tabla estilo "correo clásico": columnas, encabezados y fila TOTAL.
        /// Usa los nombres ya resueltos en las entidades (sin IDs crudos).
        /// </summary>
        private static string BuildTable(IEnumerable<Entidades.Capitulos> items,
                                 string headerConcepto,
                                 string headerImporte,
                                 Func<Entidades.Capitulos, string> getNombre,
                                 Func<Entidades.Capitulos, decimal> getImporte,
                                 bool dashWhenZero,
                                 CultureInfo culture)
        {
            // Builds one table: a header row, one row per item, a placeholder row when the list is
            // empty, and always a closing TOTAL row.
            var sb = new StringBuilder();
            sb.AppendLine("<table role=\"presentation\" cellpadding=\"0\" cellspacing=\"0\" border=\"0\" width=\"100%\" style=\"border-collapse:collapse;margin:4px 0 16px 0;border:1px solid #e6e6e6;border-radius:6px;overflow:hidden;\">");
            sb.AppendLine("  <tr>");
            sb.AppendLine("    <th align=\"left\" style=\"padding:10px 12px;background:#f3f5f9;border-bottom:1px solid #e6e6e6;font-weight:600;color:#0f172a;\">" + Encode(headerConcepto) + "</th>");
            sb.AppendLine("    <th align=\"right\" style=\"padding:10px 12px;background:#f3f5f9;border-bottom:1px solid #e6e6e6;font-weight:600;color:#0f172a;\">" + Encode(headerImporte) + "</th>");
            sb.AppendLine("  </tr>");

            // i drives the alternating row colors; any tells the empty case apart once the loop
            // has finished.
            int i = 0;
            bool any = false;
            decimal total = 0m;

            foreach (var it in items)
            {
                any = true;
                // Even rows are white and odd rows slightly tinted, so rows 0, 1 and 2 render
                // white, tinted, white.
                string bg = (i % 2 == 0) ? "#ffffff" : "#fbfdff";
                string nombre = getNombre.Invoke(it);
                // A blank name falls back to the line's Id, which is also escaped; a null Id ends
                // up as an empty cell.
                if (string.IsNullOrWhiteSpace(nombre)) nombre = it.Id; // fallback por si falta el mapping
                decimal importe = getImporte.Invoke(it);
                // The total adds the raw values, including rows displayed as a dash. For example,
                // 1500, 0 and 2500 sum to 4000, shown as "$ 4.000,00".
                total += importe;

                sb.AppendLine("  <tr>");
                sb.AppendLine("    <td style=\"padding:10px 12px;border-bottom:1px solid #eef0f3;background:" + bg + ";\">" + Encode(nombre) + "</td>");
                sb.AppendLine("    <td align=\"right\" style=\"padding:10px 12px;border-bottom:1px solid #eef0f3;background:" + bg + "; white-space:nowrap;\">" + FormatMoney(importe, culture, dashWhenZero) + "</td>");
                sb.AppendLine("  </tr>");
                i++;
            }

            // An empty or null-replaced list gets a "Sin abonos." row. The total stays 0 and is
            // shown as a dash when dashWhenZero is set.
            if (!any)
            {
                sb.AppendLine("  <tr>");
                sb.AppendLine("    <td colspan=\"2\" style=\"padding:12px;color:#6b7280;background:#ffffff;\">Sin abonos.</td>");
                sb.AppendLine("  </tr>");
            }

            // Fila TOTAL
            sb.AppendLine("  <tr>");
            sb.AppendLine("    <td align=\"right\" style=\"padding:10px 12px;background:#f9fafb;border-top:2px solid #e5e7eb;font-weight:600;\">TOTAL</td>");
            // The total uses the same formatting rule as each row, so an all-zero table shows a
            // dash here as well.
            sb.AppendLine("    <td align=\"right\" style=\"padding:10px 12px;background:#f9fafb;border-top:2px solid #e5e7eb;font-weight:600;white-space:nowrap;\">" + FormatMoney(total, culture, dashWhenZero) + "</td>");
            sb.AppendLine("  </tr>");

            sb.AppendLine("</table>");
            return sb.ToString();
        }

        internal static string FormatMoney(decimal value, CultureInfo cul, bool dashWhenZero)
        {
            // Only an exact zero becomes a dash. Negative values are still formatted, for example
            // as "$ -50,00".
            if (dashWhenZero && value == 0m) return "—";
            // N2 always gives two decimals with culture grouping, so 1234.5 becomes "$ 1.234,50".
            return "$ " + value.ToString("N2", cul);
        }

        internal static string Encode(string s)
        {
            // Null or empty input yields an empty string. Otherwise characters such as &, < and
            // quotes are escaped, so "A&B" becomes "A&amp;B".
            return string.IsNullOrEmpty(s) ? string.Empty : WebUtility.HtmlEncode(s);
        }

        /// <summary>
        /// Enviado is true only when Send returned. Error holds the reason otherwise, and
        /// Destinatario is null for the no-address case.
        /// </summary>
        public sealed class SendResult
        {
            public string ClienteNombre { get; set; }
            public int Destinatarios { get; set; }
            public bool Enviado { get; set; }
            public string Error { get; set; }
            public string Destinatario { get; set; }
        }

        /// <summary>
        /// Produced by the compose function. A null Subject or HtmlBody is replaced by an empty
        /// string before sending.
        /// </summary>
        public sealed class EmailContent
        {
            public string Subject { get; set; }
            public string HtmlBody { get; set; }
        }
    }
}
