/*
 * Wraps a System.Messaging queue under the local private-queue path. The constructor adds the path
 * prefix when needed and creates the queue if it does not exist yet. Each send and receive first
 * calls CheckQueue without creation: it opens a handle to an existing queue, or reports false when
 * the queue is gone, in which case sending is skipped and receiving returns null. Receives wait up
 * to three seconds and read the body with an XmlMessageFormatter for the given type name.
 * IsMessagingEnabled tests messaging by sending and reading back one message through a temporary
 * queue.
 */
using System;
using System.Messaging;

namespace ZallaFen
{
	public class SDMessageQueue:IDisposable
	{
		public const string cPrivateQueuePath = @".\private$\";
		private MessageQueue _mQueue = null;
		private string _mQueueName = "";
		/// <summary>
		/// Receive timeout of three seconds, used by both RecieveMessage overloads.
		/// </summary>
		private TimeSpan _mSpan = new TimeSpan(0,0,3);
		#region Constructor
		public SDMessageQueue(string sQueueName)
		{
			// Names already carrying the prefix are kept; "orders" becomes ".\private$\orders".
			if (sQueueName.StartsWith(cPrivateQueuePath))
			{
				_mQueueName = sQueueName;
			}
			else
			{
				_mQueueName = cPrivateQueuePath + sQueueName;
			}
			CheckQueue(true);
		}
		#endregion
		#region Properties
		public MessageQueue Queue
		{
			get
			{
				return _mQueue;
			}
		}
		public int MessageCount
		{
			get
			{
				if (_mQueue == null)
				{
					return 0;
				}
				// GetAllMessages copies every message currently in the queue only to count them;
				// none are removed.
				return _mQueue.GetAllMessages().Length;
			}
		}
		public string QueueName
		{
			get
			{
				return _mQueueName;
			}
		}
		#endregion
		#region Private Methods
		private bool CheckQueue()
		{
			return CheckQueue(false);
		}
		/// <summary>
		/// Returns false only when the queue is missing and bCreateIfExist is false; an existing
		/// handle in _mQueue is reused rather than replaced.
		/// </summary>
		private bool CheckQueue (bool bCreateIfExist)
		{
			bool bSuccess = false;
			try
			{
				if (!MessageQueue.Exists (_mQueueName))
				{
					if (bCreateIfExist)
					{
						_mQueue = MessageQueue.Create (_mQueueName);
						bSuccess = true;
					}
				}
				else
				{
					if (_mQueue == null)
					{
						_mQueue = new MessageQueue(_mQueueName);
					}
					bSuccess = true;
				}
				return bSuccess;
			}
			catch (MessageQueueException mqe)
			{
				throw mqe;
			}
			catch (Exception e)
			{
				throw e;
			}
		}
		#endregion
		#region Public Methods
		public void SendMessage (object Message, string Label)
		{
			try
			{
				if (CheckQueue())
				{
					_mQueue.Send (Message, Label);
				}
			}
			catch (MessageQueueException mqe)
			{
				throw mqe;
			}
			catch (Exception e)
			{
				throw e;
			}
		}
		public void SendMessage (object Message)
		{
			try
			{
				if (CheckQueue())
				{
					_mQueue.Send (Message);
				}
			}
			catch (MessageQueueException mqe)
			{
				throw mqe;
			}
			catch (Exception e)
			{
				throw e;
			}
		}
		public object RecieveMessage (string MessageFormatType)
		{
			object oMsg = null;
			try
			{
				if (CheckQueue())
				{
					// create formatter class for message content
					_mQueue.Formatter = new XmlMessageFormatter(new string[]{MessageFormatType});
					// If no message arrives within _mSpan, Receive throws a MessageQueueException,
					// which reaches the caller.
					oMsg = _mQueue.Receive(_mSpan).Body;					
				}
				return oMsg;
			}
			catch (MessageQueueException mqe)
			{
				throw mqe;
			}
			catch (Exception e)
			{
				throw e;
			}
		}
		public object RecieveMessage()
		{
			object oMsg = null;
			try
			{
				if (CheckQueue())
				{
					// create formatter class for message content
					_mQueue.Formatter = new XmlMessageFormatter(new string[]{"System.String,mscorlib"});
					oMsg = _mQueue.Receive(_mSpan).Body;					
				}
				return oMsg;
			}
			catch (MessageQueueException mqe)
			{
				throw mqe;
			}
			catch (Exception e)
			{
				throw e;
			}
		}
		public static bool IsMessagingEnabled()
		{
			bool bReturn = false;
			try
			{
				string sPathTest = cPrivateQueuePath + "test";
				string s = "";
				MessageQueue mQueueTest = new MessageQueue(sPathTest);
				// Creates the test queue if needed, sends a string, and expects to read the same
				// string back within three seconds; any exception along the way gives false.
				if(!MessageQueue.Exists (sPathTest))
				{
					mQueueTest = MessageQueue.Create (sPathTest);
				}
				mQueueTest.Send ("testnachricht");
				mQueueTest.Formatter=new XmlMessageFormatter(new string[]{"System.String,mscorlib"});
				s = (string)mQueueTest.Receive(new TimeSpan(0,0,3)).Body;
				if (s == "testnachricht")
				{
					bReturn = true;
				}
				mQueueTest.Close();
				mQueueTest.Dispose();
				// Deletes the test queue after a successful round trip.
				MessageQueue.Delete(sPathTest);
			}
			catch (MessageQueueException)
			{
				bReturn = false;
			}
			catch (Exception)
			{
				bReturn = false;
			}
			return bReturn;
		}
		#endregion
		#region IDispose
		public void Dispose()
		{
			// Closes this object's handle only; the queue and its messages stay in place.
			if (_mQueue != null)
			{
				_mQueue.Close();
				_mQueue.Dispose();
			}
		}
		#endregion
	}
}
