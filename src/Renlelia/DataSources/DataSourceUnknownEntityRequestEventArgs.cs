using System;
using Renlelia.StatementProcessor;

namespace Renlelia.DataSources
{
	/// <summary>Event args for the unknown entity request event in class <c>DataSource</c></summary>
	public class DataSourceUnknownEntityRequestEventArgs: EventArgs
	{
		/// <summary>
		/// All reads and writes of EntityName and Result go to this wrapped object, so the caller
		/// holding it sees the handler's changes.
		/// </summary>
		private UnknownEntityRequestEventArgs proto;

        /// <summary>
        /// Item, that raised event
        /// </summary>
		public DataSource.Item ProcessingItem
			{get; private set;}

        /// <summary>
        /// Entity name
        /// </summary>
		public string EntityName
        {
        	get {return this.proto.EntityName;}
        	// Writes through to the wrapped args, so a handler can rename the entity the caller
        	// will resolve.
        	set {this.proto.EntityName = value;}
        }

        /// <summary>
        /// Result, that event can return to calculating class
        /// </summary>
		public Renlelia.StatementProcessor.Object Result
        {
            get {return this.proto.Result;}
            // A handler supplies the entity's value here for the calculating class to read back.
            set {this.proto.Result = value;}
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="proto">Object, that contains base event args</param>
        /// <param name="processingItem">Item, raised event</param>
		public DataSourceUnknownEntityRequestEventArgs(DataSource.Item processingItem, UnknownEntityRequestEventArgs proto)
		{
			this.ProcessingItem = processingItem;
			this.proto = proto;
		}
	}
}
