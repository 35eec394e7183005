/*
 * One subscription line for a client: its id, display name, quantity, and monthly amount before
 * and after the increase.
 */
namespace Alpha.EnviaAumentosBrisatix.Entidades
{
    public class Capitulos
    {
        public string Id { get; set; }
        public string Nombre { get; set; }
        public int Cantidad { get; set; }
        public decimal AbonoAnterior { get; set; }
        public decimal AbonoAumento { get; set; }

    }
}
