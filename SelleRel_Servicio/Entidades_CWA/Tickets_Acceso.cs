namespace Entidades_CWA
{
    /// <summary>
    /// One access ticket of the tax agency's login web service, as the SelleRel service requests
    /// and stores it: the same row FentaTro reads, so the same entity as
    /// CapaEntidades_COTWs.AR_AGIP_WS_Tickets_Acceso. Id_Ticket_Peticion 0 means no ticket.
    /// </summary>
    public class Tickets_Acceso : CapaEntidades_COTWs.AR_AGIP_WS_Tickets_Acceso
    {
    }
}
