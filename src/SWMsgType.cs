/*
 * Defines custom message ids on top of UNet's MsgType and the message classes that carry ship
 * placement, shots and player profile data between peers. Each class writes its fields to a
 * NetworkWriter in Serialize and reads them back from a NetworkReader in Deserialize. The reader
 * has no field tags, so Deserialize must read exactly the types and order that Serialize wrote.
 * Integers travel as packed unsigned values and are cast back to int on arrival.
 */
using UnityEngine;
using UnityEngine.Networking;

public class SWMsgType : MsgType {
	
	// custom msgTypes
	public const short MSG_PLAYER_1_PLACED_SHIPS = 500; 
	public const short MSG_PLAYER_2_PLACED_SHIPS = 501;
	public const short MSG_SEND_PLAYERDATA = 502;
	public const short MSG_SET_SHIPPOSITION = 503;
	public const short MSG_SHOOT_AT_TILE = 504;
	public const short MSG_OPPONENT_FINISHED_GAME = 510;

}

public class NullMessage : MessageBase{
	public bool isNull = true;
	public override void Serialize (NetworkWriter writer)
	{
		writer.Write(isNull);
	}
	public override void Deserialize (NetworkReader reader)
	{
		isNull = reader.ReadBoolean();
	}
	/// <summary>
	/// Each get builds a new instance with isNull true, so callers never share one mutable object.
	/// </summary>
	public static NullMessage nullMessage{ 
		get{
			return new NullMessage();
		}
	}
}public class ShootMessage : MessageBase{
	public int xPos;
	public int yPos;
	public int index;
	/// <summary>
	/// Any edit to this field order has to be made in Deserialize as well, or every later field is
	/// read from the wrong bytes.
	/// </summary>
	public override void Serialize (NetworkWriter writer)
	{
		// A negative int still round-trips through the unchecked uint and int casts, but it takes
		// more packed bytes than a small positive one.
		writer.WritePackedUInt32((uint)xPos);
		writer.WritePackedUInt32((uint)yPos);
		writer.WritePackedUInt32((uint)index);
	}
	public override void Deserialize (NetworkReader reader)
	{
		xPos = (int)reader.ReadPackedUInt32();
		yPos = (int)reader.ReadPackedUInt32();
		index = (int)reader.ReadPackedUInt32();
	}
}public class ShipPositionDataMessage : MessageBase{
	public Vector3 shipPosition;
	public Quaternion shipRotation;
	public int shipId;
	
	public override void Serialize (NetworkWriter writer)
	{
		writer.Write(shipPosition);
		writer.Write(shipRotation);
		writer.WritePackedUInt32((uint)shipId);
	}
	
	public override void Deserialize (NetworkReader reader)
	{
		shipPosition = reader.ReadVector3();
		shipRotation = reader.ReadQuaternion();
		shipId = (int)reader.ReadPackedUInt32();
	}
}
public class PlayerDataMessage : MessageBase{
	public string country;
	public string profileName;
	public int gamesWon;
	public int gamesLost;
	public int level;
	public int gamePoints;
	public int receiverConnectionId;
	
	/// <summary>
	/// The two strings are written first and the packed integers after them, and Deserialize reads
	/// them back in that same sequence.
	/// </summary>
	public override void Serialize (NetworkWriter writer)
	{
		writer.Write(country);
		writer.Write(profileName);
		writer.WritePackedUInt32((uint)gamesWon);
		writer.WritePackedUInt32((uint)gamesLost);
		writer.WritePackedUInt32((uint)level);
		writer.WritePackedUInt32((uint)gamePoints);
		writer.WritePackedUInt32((uint)receiverConnectionId);
	}
	
	public override void Deserialize (NetworkReader reader)
	{
		country = reader.ReadString();
		profileName = reader.ReadString();
		gamesWon = (int)reader.ReadPackedUInt32();
		gamesLost = (int)reader.ReadPackedUInt32();
		level = (int)reader.ReadPackedUInt32();
		gamePoints = (int)reader.ReadPackedUInt32();
		receiverConnectionId = (int)reader.ReadPackedUInt32();
	}
}


public class SWNetworkMessages {
	public SWNetworkMessages ()
	{
		
	}
}
