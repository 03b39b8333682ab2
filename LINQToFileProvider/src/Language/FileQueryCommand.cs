using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;

using LINQToFileProvider.Data;

namespace LINQToFileProvider.Language
{
	/// <summary>
	/// Represents a strongly typed command object.
	/// </summary>
	/// <typeparam name="T">The type of the elements of the object sequence obtained by executing the command</typeparam>
	internal class FileQueryCommand<T>
	{
		/// <summary>
		/// All three fields are set only in the constructor, so one command can be reused for every
		/// execution.
		/// </summary>
		private SelectExpression m_source;
		private ReadOnlyCollection<string> m_params;
		private Func<FileQueryReader, T> m_projector;

		/// <summary>
		/// Initializes a new instance of the FileQueryCommand&lt;T&gt; class.
		/// </summary>
		/// <param name="source">The select expression of the command</param>
		/// <param name="paramNames">The names of parameters</param>
		/// <param name="projector">The projector, accepting a query reader and returning the result</param>
		public FileQueryCommand(SelectExpression source, IEnumerable<string> paramNames, Func<FileQueryReader, T> projector)
		{
			this.m_source = source;
			// The names are copied into a new list, so later changes to the caller's sequence do
			// not reach this command.
			this.m_params = new List<string>(paramNames).AsReadOnly();
			this.m_projector = projector;
		}

		/// <summary>
		/// Command AST
		/// </summary>
		public SelectExpression Source
		{
			get { return this.m_source; }
		}

		/// <summary>
		/// Parameters that can be specified in this command.
		/// </summary>
		public ReadOnlyCollection<string> ParameterNames
		{
			get { return this.m_params; }
		}

		/// <summary>
		/// Projector function for execution query reader
		/// </summary>
		public Func<FileQueryReader, T> Projector
		{
			get { return m_projector; }
		}
	}
}
