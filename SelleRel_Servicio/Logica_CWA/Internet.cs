namespace Logica_CWA
{
    /// <summary>
    /// The service holds one of these beside its other layer objects; the login web service is
    /// reached through Tickets.Gestionar_TA (Datos_CWA.LoginWS).
    /// </summary>
    public class Internet
    {
    }
}
