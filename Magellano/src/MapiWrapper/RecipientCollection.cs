using System;
using System.Collections;
using System.Runtime.InteropServices;

namespace MapiWrapper {
	/// <summary>
	/// Provides a strongly typed collection of Recipient objects.
	/// </summary>
	public class RecipientCollection : CollectionBase 
	{
	    /// <summary>
		/// Adds a Recipient to this collection.
		/// </summary>
		/// <param name="value">Recipient to add</param>
		public void Add(Recipient value) 
    	{
    		List.Add(value);
    	}
    		    
    	/// <summary>
		/// Adds a specified e-mail address to the collection
		/// </summary>
		/// <param name="address">Email address of recipient</param>
		public void Add(string address) 
    	{
    		Add(new Recipient(address));
    	}

    	/// <summary>
		/// Adds a specified e-mail address to the collection
		/// </summary>
		/// <param name="address">Email address of recipient</param>
		/// <param name="displayName">Display name of recipient</param>
		public void Add(string address, string displayName) 
    	{
    		Add(new Recipient(address, displayName));
    	}
    	
    	/// <summary>
		/// Adds a specified email address to the collection as a specific recipient type.
		/// </summary>
		/// <param name="address">Email address of recipient</param>
		/// <param name="recipientType">To or CC</param>
		public void Add(string address, MapiMailMessage.RecipientType recipientType) 
    	{
    		Add(new Recipient(address, recipientType));
    	}

    	/// <summary>
		/// Adds a specified email address to the collection as a specific recipient type.
		/// </summary>
		/// <param name="address">Email address of recipient</param>
		/// <param name="displayName">Display name of recipient</param> 
		/// <param name="recipientType">To or CC</param>
		public void Add(string address, string displayName, MapiMailMessage.RecipientType recipientType) 
    	{
    		Add(new Recipient(address, displayName, recipientType));
    	}
    		    
		/// <summary>
		/// Provides indexed access to the collection of recipients.
		/// </summary>
		public Recipient this [ int index ]  
		{
			get  
			{
				return( (Recipient) List[index] );
			}
		}
		
		/// <summary>
		/// The caller owns the unmanaged block this returns and must dispose it. The struct is a
		/// value type, so every copy holds the same handle and only one copy may be disposed.
		/// </summary>
		internal InteropRecipientCollection GetInteropRepresentation() 
		{
			return new InteropRecipientCollection(this);
		}
		
		internal struct InteropRecipientCollection : IDisposable 
		{
			private IntPtr _handle;
			private int _count;
			
			public InteropRecipientCollection(RecipientCollection outer) 
			{
				this._count = outer.Count;
				// An empty collection allocates nothing and exposes a zero handle, which Dispose
				// skips.
				if (this._count == 0) 
				{
					_handle = IntPtr.Zero;
					return;
				}
				Type recipientType = typeof(MapiMailMessage.MAPIHelperInterop.MapiRecipDesc);
				int size = Marshal.SizeOf(recipientType);
				// All entries sit back to back in one block. For example, three recipients with a
				// 24-byte struct take 72 bytes, and entry i starts at handle + i * 24.
				this._handle = Marshal.AllocHGlobal(this._count * size);
				IntPtr currentHandle = this._handle;
				foreach (Recipient recipient in outer) 
				{
					// The new memory holds no earlier structure, so nothing is freed before
					// writing.
					Marshal.StructureToPtr(recipient.GetInteropRepresentation(), currentHandle, false);
					currentHandle = currentHandle + size;
				}
			}
			
			public IntPtr Handle 
			{
				get 
				{
					return this._handle;
				}
			}

			public void Dispose() 
			{
				if (this._handle != IntPtr.Zero) 
				{
					Type recipientType = typeof(MapiMailMessage.MAPIHelperInterop.MapiRecipDesc);
					int size = Marshal.SizeOf(recipientType);
					IntPtr currentHandle = this._handle;
					for (int index = 0; (index < this._count); index = (index + 1)) 
					{
						// This frees the strings StructureToPtr allocated for each entry, before
						// the block itself is freed.
						Marshal.DestroyStructure(currentHandle, recipientType);
						currentHandle = currentHandle + size;
					}
					Marshal.FreeHGlobal(this._handle);
					// Clearing the handle and count makes a second Dispose on this same value do
					// nothing.
					this._handle = IntPtr.Zero;
					this._count = 0;
				}
			}
		}
    }
}
