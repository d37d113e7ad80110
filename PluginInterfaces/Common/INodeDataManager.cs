/*
 * Declares a store of named data streams: stream ids are allocated, listed, tested and removed,
 * and data is written from a stream or read through a callback.
 */
using System.Collections.Generic;
using System.IO;

namespace PluginInterfaces.Common
{
	public delegate void StreamHandleDelegate(Stream stream);

	public interface INodeDataManager
	{
		string AllocateStream();
		void AllocateStream(string streamId);
		bool RemoveStream(string streamId);
		List<string> GetAllocatedStreams();
		void ClearStreams();
		bool StreamAllocated(string streamId);
		void GetStreamData(string streamId, StreamHandleDelegate reader);
		void SetStreamData(string streamId, Stream stream);
		bool IsReadonly {get;}
	}
}
