namespace Alpha.EnviaAumentosBrisatix.Entidades
{
    /// <summary>
    /// All fields are strings as read from the sheet; amounts and quantities still need parsing.
    /// </summary>
    public class RegistroAumento
    {
        public string ID { get; set; }
        public string NCLIENTE { get; set; }
        public string CLIENTE { get; set; }
        public string Cantidad { get; set; }
        public string Capitulo { get; set; }
        public string NombreCapitulo { get; set; }
        public string TotalAnterior { get; set; }
        public string TotalNuevo { get; set; }
        public string Mail { get; set; }
    }
}
