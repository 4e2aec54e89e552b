/*
 * Takes a user id and a timestamp from a RecordRow into readonly fields, so neither can change
 * after construction.
 */
using System;
using static DataOperations.Tables.MyData;

namespace DataOperations.Containers
{
    public class RecordContainer
    {
		public readonly int UserId; 
        public readonly DateTime DateTime; 

        public RecordContainer(RecordRow row)
        {
            UserId = row.UserId;
            DateTime = row.Date;	
        }	
    }
}
