/*
 * Provides a static termination entry point; its body is empty, so calling it has no effect.
 */
namespace Clarion {
    public class Termination {
        public static void TerminateRTL() {
        }
    }
}
