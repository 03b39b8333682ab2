/*
 * Extends ICConnection with a resend flag, a CViews pointer and CloseThread.
 */
namespace Clarion.Driver {
    public unsafe interface ICIPDriver : ICConnection {
        bool m_bResend { get; set; }
        CViews* m_Views { get; }
        void CloseThread();
    }
}
