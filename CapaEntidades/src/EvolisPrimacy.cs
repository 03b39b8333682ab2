namespace CapaEntidades
{
    public class EvolisPrimacy
    {
        //VARIABLES
        public byte inicioCmd = 0x1B;
        /// <summary>
        /// Framing bytes: a command starts with ESC (0x1B) and ends with carriage return (0x0D).
        /// </summary>
        public byte finCmd = 0x0D;
        /// <summary>
        /// The separator is the printable ASCII digit, not a control byte.
        /// </summary>
        public byte separadorCmd = 0x38;//HEX 0x38 = Caracter '8'

        //COMANDOS RELATIVOS A LA IMPRESORA
        public string cmdCargarCred = "<Sic>";
        public string cmdExpulsarCred = "<Se>";
        public string cmdImprimirCredTest = "<St>";
        public string cmdLeerSensPotenciometro = "<Rps;c>";
        public string cmdLeerImpresoraStatus = "<Rlr;p>";

        //COMANDOS DE CONFIGURACION Y SECUENCIA PARA IMPRIMIR TEXTO
        public string cmdConfigTipoCinta = "<Pr;k>";
        public string cmdConfigTipoJustificacion = "<Pj;l>";
        public string cmdConfigTipoRotacion = "<Po;0>";
        public string cmdLimpiaBitmap = "<Wcb;k>";
        public string cmdIniciaSecuencia = "<Ss>";

        //COMANDO COMPLETO QUE SE ENVIARA A LA IMPRESORA PARA IMPRIMIR EL TEXTO
        public string cmdImprimirTexto = "<Wt;26;88;0;60;F>";

    }
}
