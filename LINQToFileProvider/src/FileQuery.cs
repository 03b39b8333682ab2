/*
 * Exposes a Clarion file, or a query built over one, as an IQueryable whose operators are handed
 * to FileQueryProvider. A query made from a file is the root: its expression is a constant holding
 * the query itself, and the provider finds the file through File. A query made from an expression
 * has no file. Enumerating either kind asks the provider to execute its expression.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

using Clarion;

namespace LINQToFileProvider
{
    /// <summary>A FILE as the source of a LINQ query.</summary>
    public interface IFileQuery : IQueryable
    {
        CFile File { get; }
    }

    /// <summary>
    /// A query over the records (type T) of a FILE; enumerating it runs the query through the
    /// provider.
    /// </summary>
    public class FileQuery<T> : IOrderedQueryable<T>, IFileQuery
    {
        private FileQueryProvider m_provider;
        private Expression m_expression;
        private CFile m_file;

        internal FileQuery(FileQueryProvider provider, CFile file)
        {
            m_provider = provider;
            m_file = file;
            // The query itself is the root constant that BindSequence unwraps to reach the file.
            m_expression = Expression.Constant(this);
        }

        internal FileQuery(FileQueryProvider provider, Expression expression)
        {
            m_provider = provider;
            m_expression = expression;
        }

        public CFile File
        {
            get { return m_file; }
        }

        public Type ElementType
        {
            get { return typeof(T); }
        }

        public Expression Expression
        {
            get { return m_expression; }
        }

        public IQueryProvider Provider
        {
            get { return m_provider; }
        }

        public IEnumerator<T> GetEnumerator()
        {
            // For a sequence expression, Execute returns a lazily read IEnumerable of the element
            // type, so this cast holds.
            return ((IEnumerable<T>)m_provider.Execute(m_expression)).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
