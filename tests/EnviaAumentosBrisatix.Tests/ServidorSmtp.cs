/*
 * Accepts SMTP connections on loopback for the tests. A background thread serves one connection at
 * a time and answers every command with success. It parses each DATA payload into a MimeMessage
 * and adds it to a shared list, which tests read as a copy and empty between tests. Stopping the
 * listener ends that thread.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using MimeKit;

namespace Alpha.EnviaAumentosBrisatix.Tests
{
    /// <summary>
    /// Servidor SMTP mínimo de las pruebas, en el puerto de su App.config: acepta toda carta y
    /// la guarda leída con MimeKit antes de confirmarla. (netDumbster no lee bajo Mono las
    /// cartas multipart, como la que lleva la imagen de pie.)
    /// </summary>
    public sealed class ServidorSmtp : IDisposable
    {
        private readonly TcpListener escucha = new TcpListener(IPAddress.Loopback, 2526);
        private readonly List<MimeMessage> cartas = new List<MimeMessage>();

        public ServidorSmtp()
        {
            escucha.Start();
            // The thread is marked background so that, while blocked in AcceptTcpClient, it does
            // not keep the test process alive.
            new Thread(Atender) { IsBackground = true }.Start();
        }

        public MimeMessage[] Cartas
        {
            // Returns a copy under the lock, because the server thread may be adding a message at
            // the same time.
            get { lock (cartas) return cartas.ToArray(); }
        }

        public void Vaciar()
        {
            lock (cartas) cartas.Clear();
        }

        public void Dispose()
        {
            // Stopping makes the pending AcceptTcpClient throw, which ends Atender.
            escucha.Stop();
        }

        private void Atender()
        {
            try
            {
                while (true)
                    using (var cliente = escucha.AcceptTcpClient())
                        Conversar(cliente.GetStream());
            }
            catch (SocketException)
            {
                // Dispose cerró la escucha.
            }
        }

        private void Conversar(Stream red)
        {
            var lector = new StreamReader(red, Encoding.ASCII);
            var escritor = new StreamWriter(red, Encoding.ASCII) { NewLine = "\r\n", AutoFlush = true };
            escritor.WriteLine("220 localhost");
            string linea;
            while ((linea = lector.ReadLine()) != null)
            {
                // Commands are matched on their first four letters in any case. Shorter lines are
                // compared whole and simply get 250.
                string comando = linea.Length < 4 ? linea : linea.Substring(0, 4).ToUpperInvariant();
                if (comando == "QUIT")
                {
                    escritor.WriteLine("221 chau");
                    return;
                }
                if (comando == "DATA")
                {
                    escritor.WriteLine("354 terminar con .");
                    var datos = new StringBuilder();
                    // Reads up to the lone "." line and undoes dot-stuffing, so "..x" is stored as
                    // ".x". CRLF is put back on each line for MimeKit.
                    while ((linea = lector.ReadLine()) != ".")
                        datos.Append(linea.StartsWith(".") ? linea.Substring(1) : linea).Append("\r\n");
                    // The message is stored before 250 is sent, so once the client's send
                    // completes the letter is already in Cartas.
                    lock (cartas) cartas.Add(MimeMessage.Load(new MemoryStream(Encoding.ASCII.GetBytes(datos.ToString()))));
                }
                // Every command other than QUIT, including HELO, EHLO, MAIL and RCPT, is accepted
                // with this same reply.
                escritor.WriteLine("250 ok");
            }
        }
    }
}
