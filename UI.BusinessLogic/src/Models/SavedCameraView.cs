/*
 * Serializable named camera state that can be saved and restored; both values are fixed at
 * construction.
 */
using System;
using System.Runtime.Serialization;
using System.Security.Permissions;
using GARSALIA.Graphics;
using UI.Interfaces.Graphics;

namespace UI.BusinessLogic.Models
{
	[Serializable]
	public class SavedCameraView : ISavedCameraView,
		ISerializable
	{
		private readonly string _name;
		private readonly CameraState _camState;

		/// <summary>
		/// Deserialization constructor; its keys CamState and Name must match those written by
		/// GetObjectData.
		/// </summary>
		private SavedCameraView( SerializationInfo info, StreamingContext a )
		{
			info.GetValue( "CamState", out _camState );
			info.GetValue( "Name", out _name );
		}

		#region ISerializable Members

		/// <summary>
		/// The permission demand limits this to callers allowed to use serialization formatters.
		/// </summary>
		[SecurityPermission( SecurityAction.Demand, SerializationFormatter = true )]
		public void GetObjectData( SerializationInfo info, StreamingContext context )
		{
			info.AddValue( "CamState", _camState );
			info.AddValue( "Name", _name );
		}

		#endregion

		public SavedCameraView( string name, CameraState camState )
		{
			_name = name;
			_camState = camState;
		}

		#region Properties
		public string Name => _name;

		public CameraState CamState => _camState;

		#endregion
	}
}
