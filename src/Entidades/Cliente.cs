/*
 * Holds one client's mailing data: the increase date as display text, its subscription lines, and
 * lists of collection and failure addresses.
 */
using System.Collections.Generic;

namespace Alpha.EnviaAumentosBrisatix.Entidades
{
    public class Cliente
    {
        public int Id { get; set; }
        public string Nombre { get; set; }
        public string FechaAumento { get; set; }
        public List<Capitulos> Abonos { get; set; }
        public List<string> EmailsCobranza { get; set; }
        public List<string> EmailsFallo { get; set; }
    }
}
