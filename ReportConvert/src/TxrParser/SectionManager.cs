/*
 * Resolves a section name to the handler object that processes that section. The static
 * constructor fills a case-insensitive dictionary once, keyed by each handler's SectionName.
 * Because of this, every lookup returns the same handler instance, which all callers share. Null,
 * empty and unknown names all yield null rather than an exception.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Windows.Forms;

using ReportConvert.TxrParser;

namespace ReportConvert.TxrParser
{
    public static class SectionManager
    {
        static Dictionary<string, SectionHandlerBase> s_handlers;

        static SectionManager()
        {
            s_handlers = new Dictionary<string, SectionHandlerBase>(StringComparer.OrdinalIgnoreCase);
            foreach (SectionHandlerBase handler in GetHandlers()) {
                // Two handlers whose SectionName values differ only in case collide here, so Add
                // throws and the type fails to initialize.
                s_handlers.Add(handler.SectionName, handler);
            }
        }

        public static SectionHandlerBase GetSectionHandler(string sectionName)
        {
            SectionHandlerBase handler;
            if (String.IsNullOrEmpty(sectionName)) {
                handler = null;
            } else {
                s_handlers.TryGetValue(sectionName, out handler);
            }
            return handler;
        }
        private static IEnumerable<SectionHandlerBase> GetHandlers()
        {
            return new SectionHandlerBase[] {
                new LibrarySectionHandler(),
                new ReportsSectionHandler(),
                new QueriesSectionHandler(),
                new FilesSectionHandler(),
                new AliasesSectionHandler(),
                new RelationsSectionHandler(),
                new DBViewsSectionHandler(),
                new DictionarySectionHandler(),
                new SourcesSectionHandler(),
                new PathsSectionHandler(),
                new ExternalsSectionHandler(),
            };
        }
    }
}
