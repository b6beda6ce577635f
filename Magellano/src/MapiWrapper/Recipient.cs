using System;

// Support classes for dealing with recipients

namespace MapiWrapper {
	/// <summary>
	/// Defines the fields associated with a recipient of the message to be sent.
	/// </summary>
	public class Recipient
	{
	    /// <summary>
		/// The recipient's email address. This field must be initialized before the recipient 
		/// is passed to the MailMessage
		/// </summary>
		public string Address;
	    
	    /// <summary>
		/// The recipient's display name as it will appear in the mail client's recipients' list.
		/// If this is  not set then the email address is used.
		/// </summary>
		public string DisplayName;
	            
	    /// <summary>
		/// Type of recipient
		/// </summary>
		public MapiMailMessage.RecipientType RecipientType = MapiMailMessage.RecipientType.To;
    
		/// <summary>
		/// Constructs a new instance of a recipient
		/// </summary>
		/// <param name="address">Email address of recipient</param>
		public Recipient(string address)
		{
			this.Address = address;
		}

		/// <summary>
		/// Constructs a new instance of a recipient
		/// </summary>
		/// <param name="address">Email address of recipient</param>
		/// <param name="displayName">Display name for recipient</param>
		public Recipient(string address, string displayName)
		{
			this.Address = address;
			this.DisplayName = displayName;
		}
		
		/// <summary>
		/// Constructs a new instance of a recipient
		/// </summary>
		/// <param name="address">Email address of recipient</param>
		/// <param name="recipientType">To or CC</param>
		public Recipient(string address, MapiMailMessage.RecipientType recipientType)
		{
			this.Address = address;
			this.RecipientType = recipientType;
		}
					
		/// <summary>
		/// Constructs a new instance of a recipient
		/// </summary>
		/// <param name="address">Email address of recipient</param>
		/// <param name="displayName">Display name for recipient</param>
		/// <param name="recipientType">To or CC</param>
		public Recipient(string address, string displayName, MapiMailMessage.RecipientType recipientType)
		{
			this.Address = address;
			this.DisplayName = displayName;
			this.RecipientType = recipientType;
		}
		
		/// <summary>
		/// Internal method linking to the unmanaged parts of the MAPI helper object.
		/// </summary>
		/// <returns>MAPI interop object representing the recipient</returns>
		internal MapiMailMessage.MAPIHelperInterop.MapiRecipDesc GetInteropRepresentation() 
		{
			MapiMailMessage.MAPIHelperInterop.MapiRecipDesc interopRecipient = new MapiMailMessage.MAPIHelperInterop.MapiRecipDesc();
			// When DisplayName is null the address is passed as Name and Address is left unset. An
			// empty display name still counts as set.
			if (this.DisplayName == null)
			{
				interopRecipient.Name = this.Address;
			}
			else
			{
				interopRecipient.Name = this.DisplayName;
				interopRecipient.Address = this.Address;
			}
			// The enum's numeric values are passed on as the MAPI recipient class, so they must
			// keep matching those class numbers.
			interopRecipient.RecipientClass = (int)RecipientType;
			return interopRecipient;
		}
	}
}
