/*
 * Registers game data types with Photon under one-byte type codes and supplies an encode/decode
 * pair for each. Fixed layouts are written field by field through Protocol into preallocated,
 * zero-filled arrays. Those arrays are either copied into a StreamBuffer with a returned length,
 * or returned whole as the payload. Each reader must consume fields in exactly the writer's order.
 * Prefix writers for UnitProperty, FireData and SyncState are reused by several types, so their
 * layouts belong to many formats at once; flagged objects instead write a flag header and then
 * only the flagged properties, converted per type by reflection in SetPropertyVal and
 * WriteToMemoryStream. Register has to run before any of these types is sent or received.
 */
using ExitGames.Client.Photon;
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using UnityEngine;
using Dravinix;
using Dravinix.Photon;
using Dravinix.Photon.Client;
using Protocol = Dravinix.Photon.Protocol;

namespace Photon
{
    /// <summary>
    /// Holds only static methods and no fields. No state carries over between calls, so every
    /// serializer builds a fresh buffer and every deserializer a fresh object.
    /// </summary>
    public static class CustomTypes
    {
        /// <summary>
        /// Binds each game type to a one-byte type code and a serializer/deserializer pair. The
        /// code is what identifies the type on the wire, so the receiving side must register the
        /// same type under the same code. Changing a code or swapping two entries breaks decoding
        /// between builds that disagree. Which TryRegisterType overload a line binds to is decided
        /// by the signature of the method groups passed: stream-based for the Property types and
        /// AutoRepairData, array-based for the rest of the pairs defined in this class.
        /// </summary>
        public static void Register()
        {
            // Coord and SpeedHackDataV2 use encoders from CoordType and SpeedHackType rather than
            // from this class, and their codes, 68 and 84, sit apart from the 0–30 run used below.
            TryRegisterType(typeof(Coord), (byte)68,
              CoordType.SerializeCoord, CoordType.DeserializeCoord);
            
            TryRegisterType(typeof(SpeedHackDataV2), (byte)84,
              SpeedHackType.SerializeSpeedHackDataV2, SpeedHackType.DeserializeSpeedHackDataV2);

            // Codes 0 through 8 and 10 through 30 follow; 9 is not assigned in this method.
            TryRegisterType(typeof(PlaneProperty), (byte)0,
                          SerializePlaneProperty, DeserializePlaneProperty);

            TryRegisterType(typeof(MissileProperty), (byte)1,
                           SerializeMissileProperty, DeserializeMissileProperty);

            TryRegisterType(typeof(CannonProperty), (byte)2,
                          SerializeCannonProperty, DeserializeCannonProperty);

            TryRegisterType(typeof(UnitProperty), (byte)3,
                        SerializeUnitProperty, DeserializeUnitProperty);

            // The registered key is the closed type TransformSyncData<SyncState>. Its serializer
            // casts to exactly that type, so an instance with a different type argument would not
            // match this entry.
            TryRegisterType(typeof(TransformSyncData<SyncState>), (byte)4,
                         SerializeTransformSyncData, DeserializeTransformSyncData);

            TryRegisterType(typeof(CannonFireData), (byte)5,
                         SerializeCannonFireData, DeserializeCannonFireData);

            TryRegisterType(typeof(MissileFireData), (byte)6,
                         SerializeMissileFireData, DeserializeMissileFireData);

            TryRegisterType(typeof(UnTrackData), (byte)7,
                         SerializeUnTrackData, DeserializeUnTrackData);

            // ChangedUnitData is paired with SerializeUnitData/DeserializeUnitData, the
            // variable-length flagged format, not with the fixed UnitProperty pair.
            TryRegisterType(typeof(ChangedUnitData), (byte)8,
                         SerializeUnitData, DeserializeUnitData);

            TryRegisterType(typeof(BroadcastDamageData), (byte)10,
                         SerializeBroadcastDamageData, DeserializeBroadcastDamageData);

            TryRegisterType(typeof(TimeData), (byte)11,
                         SerializeTimeData, DeserializeTimeData);

            TryRegisterType(typeof(TerrainDamageData), (byte)12,
                         SerializeTerrainDamageData, DeserializeTerrainDamageData);

            TryRegisterType(typeof(CannonDamageData), (byte)13,
                        SerializeCannonDamageData, DeserializeCannonDamageData);

            TryRegisterType(typeof(MissileDamageData), (byte)14,
                        SerializeMissileDamageData, DeserializeMissileDamageData);

            TryRegisterType(typeof(AAGunProperty), (byte)15,
                          SerializeAAGunProperty, DeserializeAAGunProperty);

            TryRegisterType(typeof(AAMissileProperty), (byte)16,
                          SerializeAAMissileProperty, DeserializeAAMissileProperty);

            TryRegisterType(typeof(BattleFlag), (byte)17,
                          SerializeBattleFlag, DeserializeBattleFlag);

            TryRegisterType(typeof(BattleFlagBase), (byte)18,
                          SerializeBattleFlagBase, DeserializeBattleFlagBase);

            TryRegisterType(typeof(FleetStrikePlayerData), (byte)19,
                          SerializeFleetStrikePlayerData, DeserializeFleetStrikePlayerData);

            TryRegisterType(typeof(AutoRepairData), (byte)20,
                          SerializeAutoRepairData, DeserializeAutoRepairData);
            
            /***********************添加炸弹和激光**************************/

            TryRegisterType(typeof(BombProperty), (byte)21,
                          SerializeBombProperty, DeserializeBombProperty);

            TryRegisterType(typeof(BombFireData), (byte)22,
                         SerializeBombFireData, DeserializeBombFireData);

            TryRegisterType(typeof(BombDamageData), (byte)23,
                        SerializeBombDamageData, DeserializeBombDamageData);

            TryRegisterType(typeof(LaserProperty), (byte)24,
                          SerializeLaserProperty, DeserializeLaserProperty);

            TryRegisterType(typeof(LaserFireData), (byte)25,
                         SerializeLaserFireData, DeserializeLaserFireData);

            TryRegisterType(typeof(LaserDamageData), (byte)26,
                        SerializeLaserDamageData, DeserializeLaserDamageData);

            TryRegisterType(typeof(CloudBombFireData), (byte)27,
                         SerializeCloudBombFireData, DeserializeCloudBombFireData);

            TryRegisterType(typeof(CloudBombDamageData), (byte)28,
                        SerializeCloudBombDamageData, DeserializeCloudBombDamageData);

            TryRegisterType(typeof(CloudBombProperty), (byte)29,
                          SerializeCloudBombProperty, DeserializeCloudBombProperty);

            // Code 30 is the highest in the local run. A new type needs a byte not already used
            // here, including 68 and 84.
            TryRegisterType(typeof(CollisionDamageData), (byte)30,
                        SerializeCollisionDamageData, DeserializeCollisionDamageData);
        }

        /// <summary>
        /// Stream form: the serializer writes into the StreamBuffer Photon provides and returns the
        /// byte count as a short. On read, Photon passes that length back so the deserializer knows
        /// how many bytes to take.
        /// </summary>
        static void TryRegisterType(Type customType, byte code,
            SerializeStreamMethod serializeMethod, DeserializeStreamMethod constructor)
        {
            PhotonPeer.RegisterType(customType, code, serializeMethod, constructor);
        }

        /// <summary>
        /// Array form: the serializer returns the whole payload as a new array, and the
        /// deserializer receives that array. This is why every array-based reader in this class
        /// starts at index 0 and takes no length argument.
        /// </summary>
        static void TryRegisterType(Type customType, byte code,
            SerializeMethod serializeMethod, DeserializeMethod constructor)
        {
            PhotonPeer.RegisterType(customType, code, serializeMethod, constructor);
        }

        /// <summary>
        /// Writes one SyncState at index and leaves index just past it, so TransformSyncData can
        /// place several states back to back. The reader takes the first three fields as bytes,
        /// CurSpeed as an int, and CurEnergy and CameraFieldOfView as floats. With Vector3 at 12
        /// bytes, one state is 3 + 5×12 + 4 + 4 + 4 = 75 bytes, the per-state size used when the
        /// outer buffer is allocated.
        /// </summary>
        static void SerializeSyncState(SyncState data, byte[] bytes, ref int index)
        {
            Protocol.Serialize(data.HashCode, bytes, ref index);
            Protocol.Serialize(data.DieCount, bytes, ref index);
            // Flag goes out as one byte, so only enum values in 0–255 come back unchanged through
            // the cast on read.
            Protocol.Serialize((byte)data.Flag, bytes, ref index);
            Protocol.Serialize(data.Position, bytes, ref index);
            Protocol.Serialize(data.EulerAngles, bytes, ref index);
            Protocol.Serialize(data.Forward, bytes, ref index);
            Protocol.Serialize(data.CurSpeed, bytes, ref index);
            Protocol.Serialize(data.CurEnergy, bytes, ref index);
            Protocol.Serialize(data.CameraPosition, bytes, ref index);
            Protocol.Serialize(data.CameraEulerAngles, bytes, ref index);
            Protocol.Serialize(data.CameraFieldOfView, bytes, ref index);
        }

        /// <summary>
        /// Reads in exactly the order SerializeSyncState writes. Object-initializer assignments run
        /// top to bottom and each one advances index, so reordering these lines changes which bytes
        /// each field receives.
        /// </summary>
        static SyncState DeserializeSyncState(byte[] bytes, ref int index)
        {
            return new SyncState()
            {
                HashCode = Protocol.DeserializeByte(bytes, ref index),
                DieCount = Protocol.DeserializeByte(bytes, ref index),
                Flag = (SyncStateFlag)Protocol.DeserializeByte(bytes, ref index),
                Position = Protocol.DeserializeVector3(bytes, ref index),
                EulerAngles = Protocol.DeserializeVector3(bytes, ref index),
                Forward = Protocol.DeserializeVector3(bytes, ref index),
                CurSpeed = Protocol.DeserializeInt(bytes, ref index),
                CurEnergy = Protocol.DeserializeFloat(bytes, ref index),
                CameraPosition = Protocol.DeserializeVector3(bytes, ref index),
                CameraEulerAngles = Protocol.DeserializeVector3(bytes, ref index),
                CameraFieldOfView = Protocol.DeserializeFloat(bytes, ref index)
            };
        }

        /// <summary>
        /// Fills a zeroed 44-byte buffer through the array overload, then writes all of it and
        /// reports 44 as the length. At four bytes for each of the eleven unit fields, the writes
        /// fill the buffer exactly.
        /// </summary>
        static short SerializeUnitProperty(StreamBuffer outStream, object customobject)
        {
            UnitProperty unitProperty = (UnitProperty)customobject;
            byte[] bytes = new byte[44];
            int pos = 0;

            SerializeUnitProperty(unitProperty, bytes, ref pos);

            outStream.Write(bytes, 0, bytes.Length);

            return (short)bytes.Length;
        }
        /// <summary>
        /// Reads exactly length bytes into a fresh array and parses from offset 0. Length is
        /// whatever the sender returned, 44 for this type.
        /// </summary>
        static object DeserializeUnitProperty(StreamBuffer inStream, short length)
        {
            UnitProperty unitProperty = new UnitProperty();
            int pos = 0;

            byte[] bytes = new byte[length];
            inStream.Read(bytes, 0, length);

            DeserializeUnitProperty(unitProperty, bytes, ref pos);

            return unitProperty;
        }

        /// <summary>
        /// Shared prefix writer: the PlaneProperty, AAGunProperty and AAMissileProperty serializers
        /// call this first. Adding, removing or reordering a field here therefore shifts every
        /// later byte in all four layouts, and their fixed buffer sizes depend on it.
        /// </summary>
        static void SerializeUnitProperty(UnitProperty data, byte[] bytes, ref int index)
        {
            Protocol.Serialize(data.OriginalHP, bytes, ref index);
            Protocol.Serialize(data.ExtraHP, bytes, ref index);
            Protocol.Serialize(data.InterferMTraceAbility, bytes, ref index);
            Protocol.Serialize(data.InterferMLockRng, bytes, ref index);
            Protocol.Serialize(data.InterferMLockSpd, bytes, ref index);
            Protocol.Serialize(data.ArmorRecoverPerSec, bytes, ref index);
            Protocol.Serialize(data.LowEnergy_EnergyRec, bytes, ref index);
            Protocol.Serialize(data.HighEnergy_DmgRdc, bytes, ref index);
            Protocol.Serialize(data.LowArmor_DmgRdc, bytes, ref index);
            Protocol.Serialize(data.HightEnergy_Atk, bytes, ref index);
            Protocol.Serialize(data.HighArmor_EnergyRec, bytes, ref index);
        }

        /// <summary>
        /// Mirror of the writer. Fields are filled in place through ref on an instance the caller
        /// supplies, which may be a derived type. On return, index points at the first byte after
        /// the unit prefix, where the caller's own fields begin.
        /// </summary>
        static void DeserializeUnitProperty(UnitProperty data, byte[] bytes, ref int index)
        {
            Protocol.Deserialize(ref data.OriginalHP, bytes, ref index);
            Protocol.Deserialize(ref data.ExtraHP, bytes, ref index);
            Protocol.Deserialize(ref data.InterferMTraceAbility, bytes, ref index);
            Protocol.Deserialize(ref data.InterferMLockRng, bytes, ref index);
            Protocol.Deserialize(ref data.InterferMLockSpd, bytes, ref index);
            Protocol.Deserialize(ref data.ArmorRecoverPerSec, bytes, ref index);
            Protocol.Deserialize(ref data.LowEnergy_EnergyRec, bytes, ref index);
            Protocol.Deserialize(ref data.HighEnergy_DmgRdc, bytes, ref index);
            Protocol.Deserialize(ref data.LowArmor_DmgRdc, bytes, ref index);
            Protocol.Deserialize(ref data.HightEnergy_Atk, bytes, ref index);
            Protocol.Deserialize(ref data.HighArmor_EnergyRec, bytes, ref index);
        }

        /// <summary>
        /// Writes the unit prefix and then the thirty plane fields into one 164-byte buffer. At
        /// four bytes per field that is 11×4 + 30×4 = 44 + 120 = 164. An extra plane field
        /// therefore needs a matching read and a larger buffer.
        /// </summary>
        static short SerializePlaneProperty(StreamBuffer outStream, object customobject)
        {
            PlaneProperty data = (PlaneProperty)customobject;
            byte[] bytes = new byte[164];
            int pos = 0;

            SerializeUnitProperty(data, bytes, ref pos);

            Protocol.Serialize(data.MaxEnergy, bytes, ref pos);
            Protocol.Serialize(data.baseMaxSpeed, bytes, ref pos);
            Protocol.Serialize(data.MaxSpeed, bytes, ref pos);
            Protocol.Serialize(data.NormalSpeed, bytes, ref pos);
            Protocol.Serialize(data.MinSpeed, bytes, ref pos);
            Protocol.Serialize(data.RotateSpeed, bytes, ref pos);
            Protocol.Serialize(data.Acceleration, bytes, ref pos);
            Protocol.Serialize(data.EnergyAddPerSec, bytes, ref pos);
            Protocol.Serialize(data.MotionConsumeReduce, bytes, ref pos);
            Protocol.Serialize(data.MissileDmgReduce, bytes, ref pos);
            Protocol.Serialize(data.CannonDmgReduce, bytes, ref pos);
            Protocol.Serialize(data.DodgeMotionSpd, bytes, ref pos);
            Protocol.Serialize(data.Aero_DmgRdc, bytes, ref pos);
            Protocol.Serialize(data.SpeedScaleOnClimb, bytes, ref pos);
            Protocol.Serialize(data.EnergyConsumeSubScaleOnAcc, bytes, ref pos);
            Protocol.Serialize(data.SpeedDownScaleOnDecelerate, bytes, ref pos);
            Protocol.Serialize(data.AllStuntRangeAddScale, bytes, ref pos);
            Protocol.Serialize(data.RollStuntRangeAddScale, bytes, ref pos);
            Protocol.Serialize(data.PitchStuntRangeAddScale, bytes, ref pos);
            Protocol.Serialize(data.BackflipStuntRangeAddScale, bytes, ref pos);
            Protocol.Serialize(data.AllStuntEnergySubScale, bytes, ref pos);
            Protocol.Serialize(data.RollStuntEnergySubScale, bytes, ref pos);
            Protocol.Serialize(data.PitchStuntEnergySubScale, bytes, ref pos);
            Protocol.Serialize(data.BackflipStuntEnergySubScale, bytes, ref pos);
            Protocol.Serialize(data.TeammateMTraceAbilityAddScale, bytes, ref pos);
            Protocol.Serialize(data.MTraceAbilityAddScaleByTeammate, bytes, ref pos);
            Protocol.Serialize(data.TeammateMTraceAbilityAddArea, bytes, ref pos);
            Protocol.Serialize(data.TeammateCPrecisionAddScale, bytes, ref pos);
            Protocol.Serialize(data.CPrecisionAddScaleByTeammate, bytes, ref pos);
            Protocol.Serialize(data.TeammateCPrecisionAddArea, bytes, ref pos);
            
            outStream.Write(bytes, 0, bytes.Length);

            return (short)bytes.Length;
        }

        /// <summary>
        /// DeserializeUnitProperty consumes the unit prefix and leaves pos at the first plane
        /// field. Each plane read then has to sit at the same position as its write in
        /// SerializePlaneProperty.
        /// </summary>
        static object DeserializePlaneProperty(StreamBuffer inStream, short length)
        {
            PlaneProperty planeProperty = new PlaneProperty();
            byte[] bytes = new byte[length];
            inStream.Read(bytes, 0, length);
            int pos = 0;

            DeserializeUnitProperty(planeProperty, bytes, ref pos);

            Protocol.Deserialize(ref planeProperty.MaxEnergy, bytes, ref pos);
            Protocol.Deserialize(ref planeProperty.baseMaxSpeed, bytes, ref pos);
            Protocol.Deserialize(ref planeProperty.MaxSpeed, bytes, ref pos);
            Protocol.Deserialize(ref planeProperty.NormalSpeed, bytes, ref pos);
            Protocol.Deserialize(ref planeProperty.MinSpeed, bytes, ref pos);
            Protocol.Deserialize(ref planeProperty.RotateSpeed, bytes, ref pos);
            Protocol.Deserialize(ref planeProperty.Acceleration, bytes, ref pos);
            Protocol.Deserialize(ref planeProperty.EnergyAddPerSec, bytes, ref pos);
            Protocol.Deserialize(ref planeProperty.MotionConsumeReduce, bytes, ref pos);
            Protocol.Deserialize(ref planeProperty.MissileDmgReduce, bytes, ref pos);
            Protocol.Deserialize(ref planeProperty.CannonDmgReduce, bytes, ref pos);
            Protocol.Deserialize(ref planeProperty.DodgeMotionSpd, bytes, ref pos);
            Protocol.Deserialize(ref planeProperty.Aero_DmgRdc, bytes, ref pos);
            Protocol.Deserialize(ref planeProperty.SpeedScaleOnClimb, bytes, ref pos);
            Protocol.Deserialize(ref planeProperty.EnergyConsumeSubScaleOnAcc, bytes, ref pos);
            Protocol.Deserialize(ref planeProperty.SpeedDownScaleOnDecelerate, bytes, ref pos);
            Protocol.Deserialize(ref planeProperty.AllStuntRangeAddScale, bytes, ref pos);
            Protocol.Deserialize(ref planeProperty.RollStuntRangeAddScale, bytes, ref pos);
            Protocol.Deserialize(ref planeProperty.PitchStuntRangeAddScale, bytes, ref pos);
            Protocol.Deserialize(ref planeProperty.BackflipStuntRangeAddScale, bytes, ref pos);
            Protocol.Deserialize(ref planeProperty.AllStuntEnergySubScale, bytes, ref pos);
            Protocol.Deserialize(ref planeProperty.RollStuntEnergySubScale, bytes, ref pos);
            Protocol.Deserialize(ref planeProperty.PitchStuntEnergySubScale, bytes, ref pos);
            Protocol.Deserialize(ref planeProperty.BackflipStuntEnergySubScale, bytes, ref pos);
            Protocol.Deserialize(ref planeProperty.TeammateMTraceAbilityAddScale, bytes, ref pos);
            Protocol.Deserialize(ref planeProperty.MTraceAbilityAddScaleByTeammate, bytes, ref pos);
            Protocol.Deserialize(ref planeProperty.TeammateMTraceAbilityAddArea, bytes, ref pos);
            Protocol.Deserialize(ref planeProperty.TeammateCPrecisionAddScale, bytes, ref pos);
            Protocol.Deserialize(ref planeProperty.CPrecisionAddScaleByTeammate, bytes, ref pos);
            Protocol.Deserialize(ref planeProperty.TeammateCPrecisionAddArea, bytes, ref pos);

            return planeProperty;
        }

        /// <summary>
        /// Writes eleven values into a 41-byte buffer. The reader takes WeaponId as one byte; with
        /// the other ten at four bytes each, 1 + 40 = 41.
        /// </summary>
        static short SerializeCannonProperty(StreamBuffer outStream, object customobject)
        {
            CannonProperty data = (CannonProperty)customobject;

            byte[] bytes = new byte[41];
            int pos = 0;

            Protocol.Serialize(data.WeaponId, bytes, ref pos);
            Protocol.Serialize(data.Damage, bytes, ref pos);
            Protocol.Serialize(data.Distance, bytes, ref pos);
            Protocol.Serialize(data.ColliderSize, bytes, ref pos);
            Protocol.Serialize(data.Speed, bytes, ref pos);
            Protocol.Serialize(data.PierceDamage, bytes, ref pos);
            Protocol.Serialize(data.PierceDamageProb, bytes, ref pos);
            Protocol.Serialize(data.Count, bytes, ref pos);
            Protocol.Serialize(data.HotTime, bytes, ref pos);
            Protocol.Serialize(data.ColdTime, bytes, ref pos);
            Protocol.Serialize(data.SparkInterval, bytes, ref pos);

            outStream.Write(bytes, 0, bytes.Length);

            return (short)bytes.Length;
        }

        /// <summary>
        /// WeaponId and Distance are read into locals and assigned only after every read. For the
        /// layout, all that matters is that the byte read comes first and the float read third,
        /// matching the writer.
        /// </summary>
        static object DeserializeCannonProperty(StreamBuffer inStream, short length)
        {
            CannonProperty data = new CannonProperty();
            byte[] bytes = new byte[length];
            inStream.Read(bytes, 0, length);
            int pos = 0;

            byte valByte = 0;
            float valFloat = 0;
            Protocol.Deserialize(ref valByte, bytes, ref pos);
            Protocol.Deserialize(ref data.Damage, bytes, ref pos);
            Protocol.Deserialize(ref valFloat, bytes, ref pos);
            Protocol.Deserialize(ref data.ColliderSize, bytes, ref pos);
            Protocol.Deserialize(ref data.Speed, bytes, ref pos);
            Protocol.Deserialize(ref data.PierceDamage, bytes, ref pos);
            Protocol.Deserialize(ref data.PierceDamageProb, bytes, ref pos);
            Protocol.Deserialize(ref data.Count, bytes, ref pos);
            Protocol.Deserialize(ref data.HotTime, bytes, ref pos);
            Protocol.Deserialize(ref data.ColdTime, bytes, ref pos);
            Protocol.Deserialize(ref data.SparkInterval, bytes, ref pos);

            data.WeaponId = valByte;
            data.Distance = valFloat;

            return data;
        }

        /// <summary>
        /// Writes eighteen values in a fixed order into a zero-filled 69-byte buffer, and all 69
        /// bytes are always sent. Bytes that the writes do not reach stay zero.
        /// </summary>
        static short SerializeMissileProperty(StreamBuffer outStream, object customobject)
        {
            MissileProperty data = (MissileProperty)customobject;

            byte[] bytes = new byte[69];
            int pos = 0;

            Protocol.Serialize(data.WeaponId, bytes, ref pos);
            Protocol.Serialize(data.Count, bytes, ref pos);
            Protocol.Serialize(data.Damage, bytes, ref pos);
            Protocol.Serialize(data.ColliderSize, bytes, ref pos);
            Protocol.Serialize(data.Speed, bytes, ref pos);
            Protocol.Serialize(data.SpeedUp, bytes, ref pos);
            Protocol.Serialize(data.LockTime, bytes, ref pos);
            Protocol.Serialize(data.LockDistance, bytes, ref pos);
            Protocol.Serialize(data.LiveTime, bytes, ref pos);
            Protocol.Serialize(data.MaxRotateAngle, bytes, ref pos);
            Protocol.Serialize(data.TraceAbility, bytes, ref pos);
            Protocol.Serialize(data.X2DamageProbability, bytes, ref pos);
            Protocol.Serialize(data.ElecDamage, bytes, ref pos);
            Protocol.Serialize(data.ElecDamageProb, bytes, ref pos);
            Protocol.Serialize(data.ParamY, bytes, ref pos);
            Protocol.Serialize(data.TraceAbilityAdd, bytes, ref pos);
            Protocol.Serialize(data.ReloadTime, bytes, ref pos);
            Protocol.Serialize(data.IsEggPlane, bytes, ref pos);
 
            outStream.Write(bytes, 0, bytes.Length);

            return (short)bytes.Length;
        }

        /// <summary>
        /// WeaponId and LockDistance pass through a byte and a float local. Their reads, first and
        /// eighth, must keep the same positions as the writes.
        /// </summary>
        static object DeserializeMissileProperty(StreamBuffer inStream, short length)
        {
            MissileProperty missileProperty = new MissileProperty();
            byte[] bytes = new byte[length];
            inStream.Read(bytes, 0, length);
            int pos = 0;

            byte valByte = 0;
            float lockDistance = 0; 
            Protocol.Deserialize(ref valByte, bytes, ref pos);
            Protocol.Deserialize(ref missileProperty.Count, bytes, ref pos);
            Protocol.Deserialize(ref missileProperty.Damage, bytes, ref pos);
            Protocol.Deserialize(ref missileProperty.ColliderSize, bytes, ref pos);
            Protocol.Deserialize(ref missileProperty.Speed, bytes, ref pos);
            Protocol.Deserialize(ref missileProperty.SpeedUp, bytes, ref pos);
            Protocol.Deserialize(ref missileProperty.LockTime, bytes, ref pos);
            Protocol.Deserialize(ref lockDistance, bytes, ref pos);
            Protocol.Deserialize(ref missileProperty.LiveTime, bytes, ref pos);
            Protocol.Deserialize(ref missileProperty.MaxRotateAngle, bytes, ref pos);
            Protocol.Deserialize(ref missileProperty.TraceAbility, bytes, ref pos);
            Protocol.Deserialize(ref missileProperty.X2DamageProbability, bytes, ref pos);
            Protocol.Deserialize(ref missileProperty.ElecDamage, bytes, ref pos);
            Protocol.Deserialize(ref missileProperty.ElecDamageProb, bytes, ref pos);
            Protocol.Deserialize(ref missileProperty.ParamY, bytes, ref pos);
            Protocol.Deserialize(ref missileProperty.TraceAbilityAdd, bytes, ref pos);
            Protocol.Deserialize(ref missileProperty.ReloadTime, bytes, ref pos);
            Protocol.Deserialize(ref missileProperty.IsEggPlane, bytes, ref pos);

            missileProperty.WeaponId = valByte;
            missileProperty.LockDistance = lockDistance;

            return missileProperty;
        }

        /// <summary>
        /// Writes eight values into a zero-filled 73-byte buffer, which is sent in full. IsEggPlane
        /// sits fourth, between Damage and BlastArea, and the reader follows the same order.
        /// </summary>
        static short SerializeBombProperty(StreamBuffer outStream, object customobject)
        {
            BombProperty data = (BombProperty)customobject;

            byte[] bytes = new byte[73];
            int pos = 0;

            Protocol.Serialize(data.WeaponId, bytes, ref pos);
            Protocol.Serialize(data.Count, bytes, ref pos);
            Protocol.Serialize(data.Damage, bytes, ref pos);
            Protocol.Serialize(data.IsEggPlane, bytes, ref pos);
            Protocol.Serialize(data.BlastArea, bytes, ref pos);
            Protocol.Serialize(data.Precision, bytes, ref pos);
            Protocol.Serialize(data.ReloadTime, bytes, ref pos);
            Protocol.Serialize(data.Gravity, bytes, ref pos);

            outStream.Write(bytes, 0, bytes.Length);

            return (short)bytes.Length;
        }

        /// <summary>
        /// Every value except IsEggPlane is read into a typed local: weaponId as a byte, count as
        /// an int, the rest as floats. Those local types fix how many bytes each read consumes, so
        /// they must agree with the types the writer serializes.
        /// </summary>
        static object DeserializeBombProperty(StreamBuffer inStream, short length)
        {
            BombProperty bombProperty = new BombProperty();
            byte[] bytes = new byte[length];
            inStream.Read(bytes, 0, length);
            int pos = 0;

            byte weaponId = 0;
            int count = 0; 
            float damage = 0;
            Protocol.Deserialize(ref weaponId, bytes, ref pos);
            Protocol.Deserialize(ref count, bytes, ref pos);
            Protocol.Deserialize(ref damage, bytes, ref pos);
            Protocol.Deserialize(ref bombProperty.IsEggPlane, bytes, ref pos);
            float blastArea = 0, precision = 0, reloadTime = 0, gravity = 0;
            Protocol.Deserialize(ref blastArea, bytes, ref pos);
            Protocol.Deserialize(ref precision, bytes, ref pos);
            Protocol.Deserialize(ref reloadTime, bytes, ref pos);
            Protocol.Deserialize(ref gravity, bytes, ref pos);

            // Assignment happens only after all reads, so the order of this block is free; only
            // the read order above affects decoding.
            bombProperty.WeaponId = weaponId;
            bombProperty.Count = count;
            bombProperty.Damage = damage;
            bombProperty.BlastArea = blastArea;
            bombProperty.Precision = precision;
            bombProperty.ReloadTime = reloadTime;
            bombProperty.Gravity = gravity;

            return bombProperty;
        }

        /// <summary>
        /// Six values into 24 bytes; the reader takes all six as floats, so at four bytes each they
        /// fill the buffer exactly. A seventh value would need a bigger buffer.
        /// </summary>
        static short SerializeLaserProperty(StreamBuffer outStream, object customobject)
        {
            LaserProperty data = (LaserProperty)customobject;

            byte[] bytes = new byte[24];
            int pos = 0;

            Protocol.Serialize(data.Damage, bytes, ref pos);
            Protocol.Serialize(data.Distance, bytes, ref pos);
            Protocol.Serialize(data.ColliderSize, bytes, ref pos);
            Protocol.Serialize(data.Speed, bytes, ref pos);
            Protocol.Serialize(data.StayTime, bytes, ref pos);
            Protocol.Serialize(data.ReloadTime, bytes, ref pos);

            outStream.Write(bytes, 0, bytes.Length);

            return (short)bytes.Length;
        }

        /// <summary>
        /// Each float read advances pos by four. With the full 24-byte payload, the sixth read ends
        /// exactly at the end of the array.
        /// </summary>
        static object DeserializeLaserProperty(StreamBuffer inStream, short length)
        {
            LaserProperty laserProperty = new LaserProperty();
            byte[] bytes = new byte[length];
            inStream.Read(bytes, 0, length);
            int pos = 0;

            float damage = 0;
            float distance = 0;
            float colliderSize = 0;
            float speed = 0;
            float stayTime = 0;
            float reloadTime = 0;
            Protocol.Deserialize(ref damage, bytes, ref pos);
            Protocol.Deserialize(ref distance, bytes, ref pos);
            Protocol.Deserialize(ref colliderSize, bytes, ref pos);
            Protocol.Deserialize(ref speed, bytes, ref pos);
            Protocol.Deserialize(ref stayTime, bytes, ref pos);
            Protocol.Deserialize(ref reloadTime, bytes, ref pos);

            laserProperty.Damage = damage;
            laserProperty.Distance = distance;
            laserProperty.ColliderSize = colliderSize;
            laserProperty.Speed = speed;
            laserProperty.StayTime = stayTime;
            laserProperty.ReloadTime = reloadTime;

            return laserProperty;
        }

        /// <summary>
        /// Nine values, read back as floats, fill 36 bytes. Range sits third, between Distance and
        /// ColliderSize, so the leading order differs from LaserProperty after Distance.
        /// </summary>
        static short SerializeCloudBombProperty(StreamBuffer outStream, object customobject)
        {
            CloudBombProperty data = (CloudBombProperty)customobject;

            byte[] bytes = new byte[36];
            int pos = 0;

            Protocol.Serialize(data.Damage, bytes, ref pos);
            Protocol.Serialize(data.Distance, bytes, ref pos);
            Protocol.Serialize(data.Range, bytes, ref pos);
            Protocol.Serialize(data.ColliderSize, bytes, ref pos);
            Protocol.Serialize(data.Speed, bytes, ref pos);
            Protocol.Serialize(data.StayTime, bytes, ref pos);
            Protocol.Serialize(data.ReloadTime, bytes, ref pos);
            Protocol.Serialize(data.HotTime, bytes, ref pos);
            Protocol.Serialize(data.SparkInterval, bytes, ref pos);

            outStream.Write(bytes, 0, bytes.Length);

            return (short)bytes.Length;
        }

        /// <summary>
        /// Mirror of SerializeCloudBombProperty. After the ninth read, pos equals 36, the full
        /// payload length.
        /// </summary>
        static object DeserializeCloudBombProperty(StreamBuffer inStream, short length)
        {
            CloudBombProperty cloudBombProperty = new CloudBombProperty();
            byte[] bytes = new byte[length];
            inStream.Read(bytes, 0, length);
            int pos = 0;

            float damage = 0;
            float distance = 0;
            float range = 0;
            float colliderSize = 0;
            float speed = 0;
            float stayTime = 0;
            float reloadTime = 0;
            float hotTime = 0;
            float sparkInterval = 0;
            Protocol.Deserialize(ref damage, bytes, ref pos);
            Protocol.Deserialize(ref distance, bytes, ref pos);
            Protocol.Deserialize(ref range, bytes, ref pos);
            Protocol.Deserialize(ref colliderSize, bytes, ref pos);
            Protocol.Deserialize(ref speed, bytes, ref pos);
            Protocol.Deserialize(ref stayTime, bytes, ref pos);
            Protocol.Deserialize(ref reloadTime, bytes, ref pos);
            Protocol.Deserialize(ref hotTime, bytes, ref pos);
            Protocol.Deserialize(ref sparkInterval, bytes, ref pos);

            cloudBombProperty.Damage = damage;
            cloudBombProperty.Distance = distance;
            cloudBombProperty.Range = range;
            cloudBombProperty.ColliderSize = colliderSize;
            cloudBombProperty.Speed = speed;
            cloudBombProperty.StayTime = stayTime;
            cloudBombProperty.ReloadTime = reloadTime;
            cloudBombProperty.HotTime = hotTime;
            cloudBombProperty.SparkInterval = sparkInterval;

            return cloudBombProperty;
        }

        /// <summary>
        /// Writes the shared FireData header, then three cannon fields, into a 56-byte array that
        /// is returned whole. The array length, not the count of bytes written, is the payload
        /// size.
        /// </summary>
        static byte[] SerializeCannonFireData(object customobject)
        {
            CannonFireData data = (CannonFireData)customobject;
            byte[] bytes = new byte[56];

            int pos = 0;
            SerializeFireData(data, bytes, ref pos);

            Protocol.Serialize(data.IsCannonPressed, bytes, ref pos);
            Protocol.Serialize(data.CannonLeftTime, bytes, ref pos);
            Protocol.Serialize(data.ConsumeCount, bytes, ref pos);

            return bytes;
        }

        /// <summary>
        /// Receives the same 56-byte array. Any zero bytes after ConsumeCount are simply left
        /// unread.
        /// </summary>
        static object DeserializeCannonFireData(byte[] bytes)
        {
            CannonFireData data = new CannonFireData();

            int pos = 0;
            DeserializeFireData(data, bytes, ref pos);

            Protocol.Deserialize(ref data.IsCannonPressed, bytes, ref pos);
            Protocol.Deserialize(ref data.CannonLeftTime, bytes, ref pos);
            Protocol.Deserialize(ref data.ConsumeCount, bytes, ref pos);

            return data;
        }

        /// <summary>
        /// Writes the FireData header, then the target, the side flag, and the launch position and
        /// orientation, into a 34-byte array.
        /// </summary>
        static byte[] SerializeMissileFireData(object customobject)
        {
            MissileFireData data = (MissileFireData)customobject;
            byte[] bytes = new byte[34];

            int pos = 0;
            SerializeFireData(data, bytes, ref pos);
            Protocol.Serialize(data.TargetHashCode, bytes, ref pos);
            Protocol.Serialize(data.IsLeft, bytes, ref pos);
            Protocol.Serialize(data.Position, bytes, ref pos);
            Protocol.Serialize(data.EulerAngles, bytes, ref pos);

            return bytes;
        }

        /// <summary>
        /// Position and EulerAngles come back as return values rather than through ref. They still
        /// consume bytes in the same order as the writes.
        /// </summary>
        static object DeserializeMissileFireData(byte[] bytes)
        {
            MissileFireData data = new MissileFireData();

            int pos = 0;
            DeserializeFireData(data, bytes, ref pos);
            Protocol.Deserialize(ref data.TargetHashCode, bytes, ref pos);
            Protocol.Deserialize(ref data.IsLeft, bytes, ref pos);
            data.Position = Protocol.DeserializeVector3(bytes, ref pos);
            data.EulerAngles = Protocol.DeserializeVector3(bytes, ref pos);

            return data;
        }

        /// <summary>
        /// Common header for every fire payload: the cannon, missile, bomb, laser and cloud-bomb
        /// fire writers all call this first, so its layout is the start of five wire formats. Index
        /// is left past the four fields for the caller to continue.
        /// </summary>
        static void SerializeFireData(FireData data, byte[] bytes, ref int index)
        {
            Protocol.Serialize(data.HashCode, bytes, ref index);
            Protocol.Serialize(data.WeaponId, bytes, ref index);
            Protocol.Serialize(data.ClientTime, bytes, ref index);
            Protocol.Serialize(data.FireId, bytes, ref index);
        }

        /// <summary>
        /// Fills the header fields in place on the caller's instance and leaves index where the
        /// type-specific part begins.
        /// </summary>
        static void DeserializeFireData(FireData data, byte[] bytes, ref int index)
        {
            Protocol.Deserialize(ref data.HashCode, bytes, ref index);
            Protocol.Deserialize(ref data.WeaponId, bytes, ref index);
            Protocol.Deserialize(ref data.ClientTime, bytes, ref index);
            Protocol.Deserialize(ref data.FireId, bytes, ref index);
        }

        /// <summary>
        /// Writes the header, IsLeft, then three vectors into a 45-byte array: position,
        /// orientation, and Speed, which in this type is itself a vector.
        /// </summary>
        static byte[] SerializeBombFireData(object customobject)
        {
            BombFireData data = (BombFireData)customobject;
            byte[] bytes = new byte[45];

            int pos = 0;
            SerializeFireData(data, bytes, ref pos);
            Protocol.Serialize(data.IsLeft, bytes, ref pos);
            Protocol.Serialize(data.Position, bytes, ref pos);
            Protocol.Serialize(data.EulerAngles, bytes, ref pos);
            Protocol.Serialize(data.Speed, bytes, ref pos);

            return bytes;
        }

        /// <summary>
        /// Speed is read with DeserializeVector3, matching the vector written last by
        /// SerializeBombFireData.
        /// </summary>
        static object DeserializeBombFireData(byte[] bytes)
        {
            BombFireData data = new BombFireData();

            int pos = 0;
            DeserializeFireData(data, bytes, ref pos);
            Protocol.Deserialize(ref data.IsLeft, bytes, ref pos);
            data.Position = Protocol.DeserializeVector3(bytes, ref pos);
            data.EulerAngles = Protocol.DeserializeVector3(bytes, ref pos);
            data.Speed = Protocol.DeserializeVector3(bytes, ref pos);

            return data;
        }

        /// <summary>
        /// Writes the header plus one target point into a 45-byte array, the same size as the bomb
        /// fire payload.
        /// </summary>
        static byte[] SerializeLaserFireData(object customobject)
        {
            LaserFireData data = (LaserFireData)customobject;
            byte[] bytes = new byte[45];

            int pos = 0;
            SerializeFireData(data, bytes, ref pos);
            Protocol.Serialize(data.TargetPos, bytes, ref pos);

            return bytes;
        }

        static object DeserializeLaserFireData(byte[] bytes)
        {
            LaserFireData data = new LaserFireData();

            int pos = 0;
            DeserializeFireData(data, bytes, ref pos);
            data.TargetPos = Protocol.DeserializeVector3(bytes, ref pos);

            return data;
        }
        
        /// <summary>
        /// Same layout as LaserFireData, the FireData header then TargetPos. On the wire the two
        /// are told apart only by their registered codes, 25 and 27.
        /// </summary>
        static byte[] SerializeCloudBombFireData(object customobject)
        {
            CloudBombFireData data = (CloudBombFireData)customobject;
            byte[] bytes = new byte[45];

            int pos = 0;
            SerializeFireData(data, bytes, ref pos);
            Protocol.Serialize(data.TargetPos, bytes, ref pos);

            return bytes;
        }

        static object DeserializeCloudBombFireData(byte[] bytes)
        {
            CloudBombFireData data = new CloudBombFireData();

            int pos = 0;
            DeserializeFireData(data, bytes, ref pos);
            data.TargetPos = Protocol.DeserializeVector3(bytes, ref pos);

            return data;
        }

        /// <summary>
        /// Sends only AttackerHashCode and FireId, in a 3-byte array.
        /// </summary>
        static byte[] SerializeUnTrackData(object customobject)
        {
            UnTrackData data = (UnTrackData)customobject;
            byte[] bytes = new byte[3];
            int pos = 0;

            Protocol.Serialize(data.AttackerHashCode, bytes, ref pos);
            Protocol.Serialize(data.FireId, bytes, ref pos);

            return bytes;
        }

        static object DeserializeUnTrackData(byte[] bytes)
        {
            UnTrackData data = new UnTrackData();
            int pos = 0;

            Protocol.Deserialize(ref data.AttackerHashCode, bytes, ref pos);
            Protocol.Deserialize(ref data.FireId, bytes, ref pos);

            return data;
        }

        /// <summary>
        /// Writes seven fields into a 16-byte array; DeserializeBroadcastDamageData reads them back
        /// in the same order.
        /// </summary>
        static byte[] SerializeBroadcastDamageData(object customobject)
        {
            BroadcastDamageData data = (BroadcastDamageData)customobject;
            byte[] bytes = new byte[16];

            int pos = 0;
            Protocol.Serialize(data.HashCode, bytes, ref pos);
            Protocol.Serialize(data.AttackHashCode, bytes, ref pos);
            Protocol.Serialize(data.Damage, bytes, ref pos);
            Protocol.Serialize(data.DamageSource, bytes, ref pos);
            Protocol.Serialize(data.CritMultiplier, bytes, ref pos);
            Protocol.Serialize(data.Deadly, bytes, ref pos);
            Protocol.Serialize(data.AgileDamage, bytes, ref pos);

            return bytes;
        }

        static object DeserializeBroadcastDamageData(byte[] bytes)
        {
            BroadcastDamageData data = new BroadcastDamageData();
            int pos = 0;

            Protocol.Deserialize(ref data.HashCode, bytes, ref pos);
            Protocol.Deserialize(ref data.AttackHashCode, bytes, ref pos);
            Protocol.Deserialize(ref data.Damage, bytes, ref pos);
            Protocol.Deserialize(ref data.DamageSource, bytes, ref pos);
            Protocol.Deserialize(ref data.CritMultiplier, bytes, ref pos);
            Protocol.Deserialize(ref data.Deadly, bytes, ref pos);
            Protocol.Deserialize(ref data.AgileDamage, bytes, ref pos);

            return data;
        }

        /// <summary>
        /// Writes two values into an 8-byte array. At four bytes each, Time2 starts at offset 4.
        /// </summary>
        static byte[] SerializeTimeData(object customobject)
        {
           TimeData data = (TimeData)customobject;
            byte[] bytes = new byte[8];

            int pos = 0;
            Protocol.Serialize(data.Time1, bytes, ref pos);
            Protocol.Serialize(data.Time2, bytes, ref pos);

            return bytes;
        }

        static object DeserializeTimeData(byte[] bytes)
        {
            TimeData data = new TimeData();
            int pos = 0;

            Protocol.Deserialize(ref data.Time1, bytes, ref pos);
            Protocol.Deserialize(ref data.Time2, bytes, ref pos);

            return data;
        }

        /// <summary>
        /// Builds a variable-length payload: a two-byte sequence, the one-byte hash code, then the
        /// ByteNetworkData flag byte, then only the properties whose index HasData accepts. A
        /// capacity of 3 plus GetSize is only the stream's starting size; MemoryStream grows if
        /// needed, and ToArray returns just the bytes written.
        /// </summary>
        static byte[] SerializeUnitData(object customobject)
        {
            ChangedUnitData data = (ChangedUnitData)customobject;
            MemoryStream stream = new MemoryStream(
                3 + NetworkData.GetSize<byte, object>(data, ChangedUnitData.PropertyInfos));
            var buffer = Protocol.SerializeShort(data.Sequence);
            stream.Write(buffer, 0, buffer.Length); // 1. write sequence
            stream.WriteByte(data.HashCode);        // 2. write hashcode
            SerializeByteNObject<ByteNetworkData<byte, object>, byte, object>(data, ChangedUnitData.PropertyInfos, stream); // write data
            // ClearFlag runs only after the flag and the values have been written. The flag on the
            // wire is therefore the one that selected the properties; calling it earlier would
            // change what the stream contains.
            data.ClearFlag();
            return stream.ToArray();
        }

        /// <summary>
        /// Reads the sequence and hash code in writer order, then passes pos by value to
        /// DeserializeByteNObject, which reads the flag byte and the flagged properties. Properties
        /// whose index is not flagged keep the defaults of the new ChangedUnitData.
        /// </summary>
        static object DeserializeUnitData(byte[] bytes)
        {
            ChangedUnitData data = new ChangedUnitData();
            int pos = 0;
            data.Sequence = Protocol.DeserializeShort(bytes, ref pos);       // 1. read sequence
            data.HashCode = Protocol.DeserializeByte(bytes, ref pos);               // 2. read hashcode
            DeserializeByteNObject<ByteNetworkData<byte, object>, byte, object>(data, ChangedUnitData.PropertyInfos, bytes, pos);  // read data

            return data;
        }

       
        /// <summary>
        /// Writes three fields into 6 bytes: HashCode, ClientTime and DieCount.
        /// </summary>
        static byte[] SerializeTerrainDamageData(object customobject)
        {
            TerrainDamageData data = (TerrainDamageData)customobject;
            byte[] bytes = new byte[6];

            int pos = 0;
            Protocol.Serialize(data.HashCode, bytes, ref pos);
            Protocol.Serialize(data.ClientTime, bytes, ref pos);
            Protocol.Serialize(data.DieCount, bytes, ref pos);
            return bytes;
        }
        static object DeserializeTerrainDamageData(byte[] bytes)
        {
            TerrainDamageData data = new TerrainDamageData();
            int pos = 0;
            Protocol.Deserialize(ref data.HashCode, bytes, ref pos);
            Protocol.Deserialize(ref data.ClientTime, bytes, ref pos);
            Protocol.Deserialize(ref data.DieCount, bytes, ref pos);
            return data;
        }

        /// <summary>
        /// Also 6 bytes, but holding HashCode, AttackerHashCode and Damage. Only the registered
        /// code, 30 versus 12, separates this layout from TerrainDamageData.
        /// </summary>
        static byte[] SerializeCollisionDamageData(object customobject)
        {
            CollisionDamageData data = (CollisionDamageData)customobject;
            byte[] bytes = new byte[6];

            int pos = 0;
            Protocol.Serialize(data.HashCode, bytes, ref pos);
            Protocol.Serialize(data.AttackerHashCode, bytes, ref pos);
            Protocol.Serialize(data.Damage, bytes, ref pos);
            return bytes;
        }
        static object DeserializeCollisionDamageData(byte[] bytes)
        {
            CollisionDamageData data = new CollisionDamageData();
            int pos = 0;
            Protocol.Deserialize(ref data.HashCode, bytes, ref pos);
            Protocol.Deserialize(ref data.AttackerHashCode, bytes, ref pos);
            Protocol.Deserialize(ref data.Damage, bytes, ref pos);
            return data;
        }

        /// <summary>
        /// Writes the common damage header (HashCode, Damage, ClientTime, DieCount, FireId,
        /// AttackerHashCode), then the collider size, then two vectors as separate components, with
        /// WeaponId last. The same header order is repeated inline in the missile, bomb, laser and
        /// cloud-bomb damage writers, and each writer is kept in step only with its own reader.
        /// </summary>
        static byte[] SerializeCannonDamageData(object customobject)
        {
            CannonDamageData data = (CannonDamageData)customobject;
            byte[] bytes = new byte[42];

            int pos = 0;
            Protocol.Serialize(data.HashCode, bytes, ref pos);
            Protocol.Serialize(data.Damage, bytes, ref pos);
            Protocol.Serialize(data.ClientTime, bytes, ref pos);
            Protocol.Serialize(data.DieCount, bytes, ref pos);
            Protocol.Serialize(data.FireId, bytes, ref pos);
            Protocol.Serialize(data.AttackerHashCode, bytes, ref pos);
            Protocol.Serialize(data.WeaponColliderSize, bytes, ref pos);
            // Components are written one at a time as x, y, z. The reader mirrors this with ref
            // reads into a Vector3.
            Protocol.Serialize(data.TargetPosition.x, bytes, ref pos);
            Protocol.Serialize(data.TargetPosition.y, bytes, ref pos);
            Protocol.Serialize(data.TargetPosition.z, bytes, ref pos);
            Protocol.Serialize(data.ExplodePosition.x, bytes, ref pos);
            Protocol.Serialize(data.ExplodePosition.y, bytes, ref pos);
            Protocol.Serialize(data.ExplodePosition.z, bytes, ref pos);
            Protocol.Serialize(data.WeaponId, bytes, ref pos);

            return bytes;
        }

        static object DeserializeCannonDamageData(byte[] bytes)
        {
            CannonDamageData data = new CannonDamageData();

            int pos = 0;
            Protocol.Deserialize(ref data.HashCode, bytes, ref pos);
            Protocol.Deserialize(ref data.Damage, bytes, ref pos);
            Protocol.Deserialize(ref data.ClientTime, bytes, ref pos);
            Protocol.Deserialize(ref data.DieCount, bytes, ref pos);
            Protocol.Deserialize(ref data.FireId, bytes, ref pos);
            Protocol.Deserialize(ref data.AttackerHashCode, bytes, ref pos);
            Protocol.Deserialize(ref data.WeaponColliderSize, bytes, ref pos);
            // Vector3 is a struct, so assigning vec to TargetPosition copies it. Refilling the
            // same local for ExplodePosition therefore leaves TargetPosition unchanged.
            Vector3 vec = new Vector3();
            Protocol.Deserialize(ref vec.x, bytes, ref pos);
            Protocol.Deserialize(ref vec.y, bytes, ref pos);
            Protocol.Deserialize(ref vec.z, bytes, ref pos);
            data.TargetPosition = vec;
            Protocol.Deserialize(ref vec.x, bytes, ref pos);
            Protocol.Deserialize(ref vec.y, bytes, ref pos);
            Protocol.Deserialize(ref vec.z, bytes, ref pos);
            data.ExplodePosition = vec;
            Protocol.Deserialize(ref data.WeaponId, bytes, ref pos);

            return data;
        }

        /// <summary>
        /// Uses the same damage header but has no collider size. ExplodeCenter goes out in one
        /// Vector3 call, all in a 25-byte array.
        /// </summary>
        static byte[] SerializeCloudBombDamageData(object customobject)
        {
            CloudBombDamageData data = (CloudBombDamageData)customobject;
            byte[] bytes = new byte[25];

            int pos = 0;
            Protocol.Serialize(data.HashCode, bytes, ref pos);
            Protocol.Serialize(data.Damage, bytes, ref pos);
            Protocol.Serialize(data.ClientTime, bytes, ref pos);
            Protocol.Serialize(data.DieCount, bytes, ref pos);
            Protocol.Serialize(data.FireId, bytes, ref pos);
            Protocol.Serialize(data.AttackerHashCode, bytes, ref pos);
            Protocol.Serialize(data.ExplodeCenter, bytes, ref pos);

            return bytes;
        }

        static object DeserializeCloudBombDamageData(byte[] bytes)
        {
            CloudBombDamageData data = new CloudBombDamageData();

            int pos = 0;
            Protocol.Deserialize(ref data.HashCode, bytes, ref pos);
            Protocol.Deserialize(ref data.Damage, bytes, ref pos);
            Protocol.Deserialize(ref data.ClientTime, bytes, ref pos);
            Protocol.Deserialize(ref data.DieCount, bytes, ref pos);
            Protocol.Deserialize(ref data.FireId, bytes, ref pos);
            Protocol.Deserialize(ref data.AttackerHashCode, bytes, ref pos);
            data.ExplodeCenter = Protocol.DeserializeVector3(bytes, ref pos);

            return data;
        }

        /// <summary>
        /// Writes the header, the collider size and the initial distance, then four vectors
        /// component by component, with WeaponId last, into 70 bytes.
        /// </summary>
        static byte[] SerializeMissileDamageData(object customobject)
        {
            MissileDamageData data = (MissileDamageData)customobject;
            byte[] bytes = new byte[70];

            int pos = 0;
            Protocol.Serialize(data.HashCode, bytes, ref pos);
            Protocol.Serialize(data.Damage, bytes, ref pos);
            Protocol.Serialize(data.ClientTime, bytes, ref pos);
            Protocol.Serialize(data.DieCount, bytes, ref pos);
            Protocol.Serialize(data.FireId, bytes, ref pos);
            Protocol.Serialize(data.AttackerHashCode, bytes, ref pos);
            Protocol.Serialize(data.WeaponColliderSize, bytes, ref pos);
            Protocol.Serialize(data.TargetInitDistance, bytes, ref pos);
            Protocol.Serialize(data.TargetForward.x, bytes, ref pos);
            Protocol.Serialize(data.TargetForward.y, bytes, ref pos);
            Protocol.Serialize(data.TargetForward.z, bytes, ref pos);
            Protocol.Serialize(data.MissileForward.x, bytes, ref pos);
            Protocol.Serialize(data.MissileForward.y, bytes, ref pos);
            Protocol.Serialize(data.MissileForward.z, bytes, ref pos);
            Protocol.Serialize(data.TargetPosition.x, bytes, ref pos);
            Protocol.Serialize(data.TargetPosition.y, bytes, ref pos);
            Protocol.Serialize(data.TargetPosition.z, bytes, ref pos);
            Protocol.Serialize(data.ExplodePosition.x, bytes, ref pos);
            Protocol.Serialize(data.ExplodePosition.y, bytes, ref pos);
            Protocol.Serialize(data.ExplodePosition.z, bytes, ref pos);

            Protocol.Serialize(data.WeaponId, bytes, ref pos);

            return bytes;
        }

        static object DeserializeMissileDamageData(byte[] bytes)
        {
            MissileDamageData data = new MissileDamageData();

            int pos = 0;
            Protocol.Deserialize(ref data.HashCode, bytes, ref pos);
            Protocol.Deserialize(ref data.Damage, bytes, ref pos);
            Protocol.Deserialize(ref data.ClientTime, bytes, ref pos);
            Protocol.Deserialize(ref data.DieCount, bytes, ref pos);
            Protocol.Deserialize(ref data.FireId, bytes, ref pos);
            Protocol.Deserialize(ref data.AttackerHashCode, bytes, ref pos);
            Protocol.Deserialize(ref data.WeaponColliderSize, bytes, ref pos);
            Protocol.Deserialize(ref data.TargetInitDistance, bytes, ref pos);
            // One struct local is refilled for all four vectors, and each assignment copies it.
            // The order of the read blocks alone decides which vector receives which bytes.
            Vector3 vec = new Vector3();
            Protocol.Deserialize(ref vec.x, bytes, ref pos);
            Protocol.Deserialize(ref vec.y, bytes, ref pos);
            Protocol.Deserialize(ref vec.z, bytes, ref pos);
            data.TargetForward = vec;
            Protocol.Deserialize(ref vec.x, bytes, ref pos);
            Protocol.Deserialize(ref vec.y, bytes, ref pos);
            Protocol.Deserialize(ref vec.z, bytes, ref pos);
            data.MissileForward = vec;
            Protocol.Deserialize(ref vec.x, bytes, ref pos);
            Protocol.Deserialize(ref vec.y, bytes, ref pos);
            Protocol.Deserialize(ref vec.z, bytes, ref pos);
            data.TargetPosition = vec;
            Protocol.Deserialize(ref vec.x, bytes, ref pos);
            Protocol.Deserialize(ref vec.y, bytes, ref pos);
            Protocol.Deserialize(ref vec.z, bytes, ref pos);
            data.ExplodePosition = vec;
            Protocol.Deserialize(ref data.WeaponId, bytes, ref pos);

            return data;
        }

        /// <summary>
        /// Writes the header, the collider size and one hit position into 42 bytes. Unlike cannon
        /// and missile damage, this payload carries no WeaponId.
        /// </summary>
        static byte[] SerializeBombDamageData(object customobject)
        {
            BombDamageData data = (BombDamageData)customobject;
            byte[] bytes = new byte[42];

            int pos = 0;
            Protocol.Serialize(data.HashCode, bytes, ref pos);
            Protocol.Serialize(data.Damage, bytes, ref pos);
            Protocol.Serialize(data.ClientTime, bytes, ref pos);
            Protocol.Serialize(data.DieCount, bytes, ref pos);
            Protocol.Serialize(data.FireId, bytes, ref pos);
            Protocol.Serialize(data.AttackerHashCode, bytes, ref pos);
            Protocol.Serialize(data.WeaponColliderSize, bytes, ref pos);
            Protocol.Serialize(data.DamagePosition.x, bytes, ref pos);
            Protocol.Serialize(data.DamagePosition.y, bytes, ref pos);
            Protocol.Serialize(data.DamagePosition.z, bytes, ref pos);

            return bytes;
        }

        static object DeserializeBombDamageData(byte[] bytes)
        {
            BombDamageData data = new BombDamageData();

            int pos = 0;
            Protocol.Deserialize(ref data.HashCode, bytes, ref pos);
            Protocol.Deserialize(ref data.Damage, bytes, ref pos);
            Protocol.Deserialize(ref data.ClientTime, bytes, ref pos);
            Protocol.Deserialize(ref data.DieCount, bytes, ref pos);
            Protocol.Deserialize(ref data.FireId, bytes, ref pos);
            Protocol.Deserialize(ref data.AttackerHashCode, bytes, ref pos);
            Protocol.Deserialize(ref data.WeaponColliderSize, bytes, ref pos);
            Vector3 vec = new Vector3();
            Protocol.Deserialize(ref vec.x, bytes, ref pos);
            Protocol.Deserialize(ref vec.y, bytes, ref pos);
            Protocol.Deserialize(ref vec.z, bytes, ref pos);
            data.DamagePosition = vec;

            return data;
        }


        /// <summary>
        /// Carries only the six-field damage header, in 13 bytes, read back in the same order.
        /// </summary>
        static byte[] SerializeLaserDamageData(object customobject)
        {
            LaserDamageData data = (LaserDamageData)customobject;
            byte[] bytes = new byte[13];

            int pos = 0;
            Protocol.Serialize(data.HashCode, bytes, ref pos);
            Protocol.Serialize(data.Damage, bytes, ref pos);
            Protocol.Serialize(data.ClientTime, bytes, ref pos);
            Protocol.Serialize(data.DieCount, bytes, ref pos);
            Protocol.Serialize(data.FireId, bytes, ref pos);
            Protocol.Serialize(data.AttackerHashCode, bytes, ref pos);

            return bytes;
        }

        static object DeserializeLaserDamageData(byte[] bytes)
        {
            LaserDamageData data = new LaserDamageData();
            int pos = 0;

            Protocol.Deserialize(ref data.HashCode, bytes, ref pos);
            Protocol.Deserialize(ref data.Damage, bytes, ref pos);
            Protocol.Deserialize(ref data.ClientTime, bytes, ref pos);
            Protocol.Deserialize(ref data.DieCount, bytes, ref pos);
            Protocol.Deserialize(ref data.FireId, bytes, ref pos);
            Protocol.Deserialize(ref data.AttackerHashCode, bytes, ref pos);

            return data;
        }

        /// <summary>
        /// Writes a header of timestamp, ping and state count, then that many SyncStates back to
        /// back. The reader takes the header as int, short and byte, which makes it 4 + 2 + 1 = 7
        /// bytes. With 75 bytes per state, two states give 7 + 150 = 157 bytes.
        /// </summary>
        static byte[] SerializeTransformSyncData(object customobject)
        {
            TransformSyncData<SyncState> data = (TransformSyncData<SyncState>)customobject;
            // The size is fixed from StatesLength before any write. It stays correct only while
            // SerializeSyncState writes 75 bytes per state.
            byte[] bytes = new byte[7 + data.StatesLength * 75];
            int pos = 0;

            Protocol.Serialize(data.ServerTimestamp, bytes, ref pos);
            Protocol.Serialize(data.Ping, bytes, ref pos);
            // The count is read back as one byte, so only 0–255 round-trips. The loop below
            // indexes States up to StatesLength, so States must hold at least that many entries.
            Protocol.Serialize(data.StatesLength, bytes, ref pos);
            for (int i = 0; i < data.StatesLength; i++)
            {
                SerializeSyncState(data.States[i], bytes, ref pos);
            }

            return bytes;
        }

        /// <summary>
        /// States is allocated from the decoded count, so a count of zero gives an empty array
        /// rather than null.
        /// </summary>
        static object DeserializeTransformSyncData(byte[] bytes)
        {
            TransformSyncData<SyncState> data = new TransformSyncData<SyncState>();
            int pos = 0;

            data.ServerTimestamp = Protocol.DeserializeInt(bytes, ref pos);
            data.Ping = Protocol.DeserializeShort(bytes, ref pos);
            data.StatesLength = Protocol.DeserializeByte(bytes, ref pos);
            data.States = new SyncState[data.StatesLength];
            for (int i = 0; i < data.StatesLength; i++)
            {
                data.States[i] = DeserializeSyncState(bytes, ref pos);
            }

            return data;
        }

        /// <summary>
        /// Reads a four-byte flag and sets it on obj before the loop, because HasData is asked
        /// about each index afterwards. Values carry no tags, so propertyInfos must list properties
        /// in the writer's order. For example, with three properties where only indexes 0 and 2 are
        /// flagged, the bytes are flag, value0, value2. Offset is a copy, so the caller's position
        /// does not move.
        /// </summary>
        static void DeserializeIntNObject<T, K, V>(T obj, IList<PropertyInfo> propertyInfos,
            byte[] bytes, int offset) where T : IntNetworkData<K, V>
        {
            obj.Flag = (IntNDataObjectFlag)Protocol.DeserializeInt(bytes, ref offset);
            for (int i = 0; i < propertyInfos.Count; i++)
            {
                if (obj.HasData(i))
                {
                    var property = propertyInfos[i];
                    SetPropertyVal(property, obj, ref bytes, ref offset);
                }
            }
        }

        /// <summary>
        /// Writes the four-byte flag, then the value of each flagged property through
        /// WriteToMemoryStream, in list order. Unflagged properties take no bytes.
        /// </summary>
        static void SerializeIntNObject<T, K, V>(T obj, IList<PropertyInfo> propertyInfos,
            MemoryStream memoryStream) where T : IntNetworkData<K, V>
        {
            memoryStream.Write(Protocol.SerializeInt((int)(obj.Flag)), 0, 4);// objectFlag
            for (int i = 0; i < propertyInfos.Count; i++)
            {
                if (obj.HasData(i))
                {
                    var property = propertyInfos[i];
                    WriteToMemoryStream(memoryStream, obj, property);
                }
            }
        }

        /// <summary>
        /// Same layout as the three-parameter int-flag reader, for IntNetworkData without type
        /// arguments.
        /// </summary>
        static void DeserializeIntNObject<T>(T obj, IList<PropertyInfo> propertyInfos,
            byte[] bytes, int offset) where T : IntNetworkData
        {
            obj.Flag = (IntNDataObjectFlag)Protocol.DeserializeInt(bytes, ref offset);
            for (int i = 0; i < propertyInfos.Count; i++)
            {
                if (obj.HasData(i))
                {
                    var property = propertyInfos[i];
                    SetPropertyVal(property, obj, ref bytes, ref offset);
                }
            }
        }

        /// <summary>
        /// Same layout as the three-parameter int-flag writer, for IntNetworkData without type
        /// arguments.
        /// </summary>
        static void SerializeIntNObject<T>(T obj, IList<PropertyInfo> propertyInfos,
            MemoryStream memoryStream) where T : IntNetworkData
        {
            memoryStream.Write(Protocol.SerializeInt((int)(obj.Flag)), 0, 4);// objectFlag
            for (int i = 0; i < propertyInfos.Count; i++)
            {
                if (obj.HasData(i))
                {
                    var property = propertyInfos[i];
                    WriteToMemoryStream(memoryStream, obj, property);
                }
            }
        }

        /// <summary>
        /// Two-byte flag variant. The short is cast to UInt16 before the enum, so a flag with the
        /// top bit set returns as the same unsigned value: 32769 is written as the short -32767 and
        /// restored to 32769.
        /// </summary>
        static void DeserializeShortNObject<T, K, V>(T obj, IList<PropertyInfo> propertyInfos,
            byte[] bytes, int offset) where T : ShortNetworkData<K, V>
        {
            obj.Flag = (ShortNDataObjectFlag)((UInt16)Protocol.DeserializeShort(bytes, ref offset));
            for (int i = 0; i < propertyInfos.Count; i++)
            {
                if (obj.HasData(i))
                {
                    var property = propertyInfos[i];
                    SetPropertyVal(property, obj, ref bytes, ref offset);
                }
            }
        }

        /// <summary>
        /// Casting through int to short keeps the low 16 bits in the default unchecked context,
        /// which is the pattern the UInt16 cast on read restores.
        /// </summary>
        static void SerializeShortNObject<T, K, V>(T obj, IList<PropertyInfo> propertyInfos,
            MemoryStream memoryStream) where T : ShortNetworkData<K, V>
        {
            memoryStream.Write(Protocol.SerializeShort((short)(int)obj.Flag), 0, 2);// objectFlag
            for (int i = 0; i < propertyInfos.Count; i++)
            {
                if (obj.HasData(i))
                {
                    var property = propertyInfos[i];
                    WriteToMemoryStream(memoryStream, obj, property);
                }
            }
        }

        /// <summary>
        /// Same two-byte flag layout as the three-parameter form, for ShortNetworkData without type
        /// arguments.
        /// </summary>
        static void DeserializeShortNObject<T>(T obj, IList<PropertyInfo> propertyInfos,
            byte[] bytes, int offset) where T : ShortNetworkData
        {
            obj.Flag = (ShortNDataObjectFlag)((UInt16)Protocol.DeserializeShort(bytes, ref offset));
            for (int i = 0; i < propertyInfos.Count; i++)
            {
                if (obj.HasData(i))
                {
                    var property = propertyInfos[i];
                    SetPropertyVal(property, obj, ref bytes, ref offset);
                }
            }
        }

        /// <summary>
        /// Same two-byte flag layout as the three-parameter writer, for ShortNetworkData without
        /// type arguments.
        /// </summary>
        static void SerializeShortNObject<T>(T obj, IList<PropertyInfo> propertyInfos,
             MemoryStream memoryStream) where T : ShortNetworkData
        {
            memoryStream.Write(Protocol.SerializeShort((short)(int)obj.Flag), 0, 2);// objectFlag
            for (int i = 0; i < propertyInfos.Count; i++)
            {
                if (obj.HasData(i))
                {
                    var property = propertyInfos[i];
                    WriteToMemoryStream(memoryStream, obj, property);
                }
            }
        }

        /// <summary>
        /// One-byte flag variant, used by DeserializeUnitData. The flag is set on obj before
        /// HasData is consulted for each index.
        /// </summary>
        static void DeserializeByteNObject<T, K, V>(T obj, IList<PropertyInfo> propertyInfos,
            byte[] bytes, int offset) where T : ByteNetworkData<K, V>
        {
            obj.Flag = (ByteNDataObjectFlag)Protocol.DeserializeByte(bytes, ref offset);
            for (int i = 0; i < propertyInfos.Count; i++)
            {
                if (obj.HasData(i))
                {
                    var property = propertyInfos[i];
                    SetPropertyVal(property, obj, ref bytes, ref offset);
                }
            }
        }

        /// <summary>
        /// Writes the flag as one byte, then the flagged values in list order. SerializeUnitData
        /// calls this after it has written the sequence and hash code.
        /// </summary>
        static void SerializeByteNObject<T,K,V>(T obj, IList<PropertyInfo> propertyInfos, MemoryStream memoryStream) where T : ByteNetworkData<K, V>
        {
            memoryStream.WriteByte((byte)(int)obj.Flag);     // objectFlag
            for (int i = 0; i < propertyInfos.Count; i++)
            {
                if (obj.HasData(i))
                {
                    var property = propertyInfos[i];
                    WriteToMemoryStream(memoryStream, obj, property);
                }
            }
        }

        /// <summary>
        /// Same one-byte flag layout, for ByteNetworkData without type arguments.
        /// </summary>
        static void DeserializeByteNObject<T> (T obj, IList<PropertyInfo> propertyInfos,
            byte[] bytes, int offset) where T : ByteNetworkData
        {
            obj.Flag = (ByteNDataObjectFlag)Protocol.DeserializeByte(bytes, ref offset);
            for (int i = 0; i < propertyInfos.Count; i++)
            {
                if (obj.HasData(i))
                {
                    var property = propertyInfos[i];
                    SetPropertyVal(property, obj, ref bytes, ref offset);
                }
            }
        }

        /// <summary>
        /// Same one-byte flag layout as the three-parameter writer, for ByteNetworkData without
        /// type arguments.
        /// </summary>
        static void SerializeByteNObject<T>(T obj, IList<PropertyInfo> propertyInfos,
            MemoryStream memoryStream) where T : ByteNetworkData
        {
            memoryStream.WriteByte((byte)(int)obj.Flag);     // objectFlag
            for (int i = 0; i < propertyInfos.Count; i++)
            {
                if (obj.HasData(i))
                {
                    var property = propertyInfos[i];
                    WriteToMemoryStream(memoryStream, obj, property);
                }
            }
        }

        /// <summary>
        /// Fills a 53-byte buffer with the unit prefix and three turret fields through the array
        /// overload, and sends all of it.
        /// </summary>
        static short SerializeAAGunProperty(StreamBuffer outStream, object customobject)
        {
            AAGunProperty aAGunProperty = (AAGunProperty)customobject;
            byte[] bytes = new byte[53];
            int pos = 0;

            SerializeAAGunProperty(aAGunProperty, bytes, ref pos);

            outStream.Write(bytes, 0, bytes.Length);

            return (short)bytes.Length;
        }
        /// <summary>
        /// Reads length bytes and decodes them from offset 0 through the array overload.
        /// </summary>
        static object DeserializeAAGunProperty(StreamBuffer inStream, short length)
        {
            AAGunProperty aAGunProperty = new AAGunProperty();
            int pos = 0;

            byte[] bytes = new byte[length];
            inStream.Read(bytes, 0, length);

            DeserializeAAGunProperty(aAGunProperty, bytes, ref pos);

            return aAGunProperty;
        }

        /// <summary>
        /// Writes the unit prefix first, so the start of this layout is shared with UnitProperty
        /// and PlaneProperty.
        /// </summary>
        static void SerializeAAGunProperty(AAGunProperty data, byte[] bytes, ref int index)
        {
            SerializeUnitProperty(data, bytes, ref index);
            Protocol.Serialize(data.MinInterval, bytes, ref index);
            Protocol.Serialize(data.MaxInterval, bytes, ref index);
            Protocol.Serialize(data.MuzzleCnt, bytes, ref index);
        }

        /// <summary>
        /// Mirror of the writer. Index is past the unit prefix before MinInterval is read.
        /// </summary>
        static void DeserializeAAGunProperty(AAGunProperty data, byte[] bytes, ref int index)
        {
            DeserializeUnitProperty(data, bytes, ref index);
            Protocol.Deserialize(ref data.MinInterval, bytes, ref index);
            Protocol.Deserialize(ref data.MaxInterval, bytes, ref index);
            Protocol.Deserialize(ref data.MuzzleCnt, bytes, ref index);
        }

        /// <summary>
        /// Writes into a 68-byte buffer: the unit prefix, then the ReloadSpd floats, sent in full.
        /// There is no count field; the reader infers the list from the remaining length and the
        /// first zero.
        /// </summary>
        static short SerializeAAMissileProperty(StreamBuffer outStream, object customobject)
        {
            AAMissileProperty aAMissileProperty = (AAMissileProperty)customobject;
            byte[] bytes = new byte[68];
            int pos = 0;

            SerializeAAMissileProperty(aAMissileProperty, bytes, ref pos);

            outStream.Write(bytes, 0, bytes.Length);

            return (short)bytes.Length;
        }

        static object DeserializeAAMissileProperty(StreamBuffer inStream, short length)
        {
            AAMissileProperty aAMissileProperty = new AAMissileProperty();
            int pos = 0;

            byte[] bytes = new byte[length];
            inStream.Read(bytes, 0, length);

            DeserializeAAMissileProperty(aAMissileProperty, bytes, ref pos);

            return aAMissileProperty;
        }

        /// <summary>
        /// Writes each ReloadSpd value in array order with no length prefix. Any bytes left before
        /// the end of the 68 stay zero, and the reader treats that zero as the end of the list.
        /// </summary>
        static void SerializeAAMissileProperty(AAMissileProperty data, byte[] bytes, ref int index)
        {
            SerializeUnitProperty(data, bytes, ref index);
            foreach(float reloadSpd in data.ReloadSpd)
                Protocol.Serialize(reloadSpd, bytes, ref index);
        }

        /// <summary>
        /// Works out how many whole floats follow the unit prefix, then reads until it has read
        /// that many or meets a value of 0. With a 68-byte payload and index at 44 after the
        /// prefix, len is (68 - 44) / 4 = 6, so at most six values come back.
        /// </summary>
        static void DeserializeAAMissileProperty(AAMissileProperty data, byte[] bytes, ref int index)
        {
            DeserializeUnitProperty(data, bytes, ref index);
            List<float> reloadSpd = new List<float>();
            int len = (bytes.Length - index) / sizeof(float);
            for (int i = 0; i < len; i++)
            {
                float vol = 0;
                Protocol.Deserialize(ref vol, bytes, ref index);
                // A zero ends the list. A ReloadSpd entry that really is 0 therefore drops itself
                // and every value after it.
                if (vol == 0)
                    break;
                reloadSpd.Add(vol);
            }
            data.ReloadSpd = reloadSpd.ToArray();
        }

        /// <summary>
        /// Writes the status as one byte, then the index and revive time, then the position as x,
        /// y, z, into 21 bytes.
        /// </summary>
        static byte[] SerializeBattleFlag(object customobject)
        {
            BattleFlag data = (BattleFlag)customobject;
            byte[] bytes = new byte[21];

            int pos = 0;
            Protocol.Serialize((byte)data.flagStatus, bytes, ref pos);
            Protocol.Serialize(data.FlagIndex, bytes, ref pos);
            Protocol.Serialize(data.LeftReviveTime, bytes, ref pos);
            Protocol.Serialize(data.position.x, bytes, ref pos);
            Protocol.Serialize(data.position.y, bytes, ref pos);
            Protocol.Serialize(data.position.z, bytes, ref pos);

            return bytes;
        }
        /// <summary>
        /// Status and position are collected in locals and assigned at the end. The enum is
        /// restored by casting the byte, so a status value must fit in 0–255.
        /// </summary>
        static object DeserializeBattleFlag(byte[] bytes)
        {
            BattleFlag battleFlag = new BattleFlag();
            Vector3 position = new Vector3();
            int pos = 0;
            byte flagStatus = 0;
            Protocol.Deserialize(ref flagStatus, bytes, ref pos);
            Protocol.Deserialize(ref battleFlag.FlagIndex, bytes, ref pos);
            Protocol.Deserialize(ref battleFlag.LeftReviveTime, bytes, ref pos);
            Protocol.Deserialize(ref position.x, bytes, ref pos);
            Protocol.Deserialize(ref position.y, bytes, ref pos);
            Protocol.Deserialize(ref position.z, bytes, ref pos);
            battleFlag.flagStatus = (BattleFlagStatus)flagStatus;
            battleFlag.position = position;

            return battleFlag;
        }

        /// <summary>
        /// Carries only a position; three floats fill the 12 bytes exactly.
        /// </summary>
        static byte[] SerializeBattleFlagBase(object customobject)
        {
            BattleFlagBase data = (BattleFlagBase)customobject;
            byte[] bytes = new byte[12];

            int pos = 0;
            Protocol.Serialize(data.position.x, bytes, ref pos);
            Protocol.Serialize(data.position.y, bytes, ref pos);
            Protocol.Serialize(data.position.z, bytes, ref pos);

            return bytes;
        }
        static object DeserializeBattleFlagBase(byte[] bytes)
        {
            BattleFlagBase flagBase = new BattleFlagBase();
            Vector3 position = new Vector3();
            int pos = 0;
            Protocol.Deserialize(ref position.x, bytes, ref pos);
            Protocol.Deserialize(ref position.y, bytes, ref pos);
            Protocol.Deserialize(ref position.z, bytes, ref pos);
            flagBase.position = position;

            return flagBase;
        }

        /// <summary>
        /// Writes six fields into 15 bytes; DeserializeFleetStrikePlayerData reads them back in the
        /// same order.
        /// </summary>
        static byte[] SerializeFleetStrikePlayerData(object customobject)
        {
            FleetStrikePlayerData data = (FleetStrikePlayerData)customobject;
            byte[] bytes = new byte[15];

            var pos = 0;
            Protocol.Serialize(data.playerCode, bytes, ref pos);
            Protocol.Serialize(data.carrierScore, bytes, ref pos);
            Protocol.Serialize(data.killShipIslandCnt_D, bytes, ref pos);
            Protocol.Serialize(data.totalDamage, bytes, ref pos);
            Protocol.Serialize(data.UpdateTime, bytes, ref pos);
            Protocol.Serialize(data.Score, bytes, ref pos);

            return bytes;
        }

        static object DeserializeFleetStrikePlayerData(byte[] bytes)
        {
            FleetStrikePlayerData data = new FleetStrikePlayerData();
            var pos = 0;
            Protocol.Deserialize(ref data.playerCode, bytes, ref pos);
            Protocol.Deserialize(ref data.carrierScore, bytes, ref pos);
            Protocol.Deserialize(ref data.killShipIslandCnt_D, bytes, ref pos);
            Protocol.Deserialize(ref data.totalDamage, bytes, ref pos);
            Protocol.Deserialize(ref data.UpdateTime, bytes, ref pos);
            Protocol.Deserialize(ref data.Score, bytes, ref pos);

            return data;
        }

        /// <summary>
        /// Fills a 12-byte buffer through the array overload and sends all of it.
        /// </summary>
        static short SerializeAutoRepairData(StreamBuffer outStream, object customobject)
        {
            AutoRepairData data = (AutoRepairData)customobject;
            byte[] bytes = new byte[12];
            int pos = 0;

            SerializeAutoRepairData(data, bytes, ref pos);

            outStream.Write(bytes, 0, bytes.Length);

            return (short)bytes.Length;
        }

        static object DeserializeAutoRepairData(StreamBuffer inStream, short length)
        {
            AutoRepairData autoRepairData = new AutoRepairData();
            int pos = 0;

            byte[] bytes = new byte[length];
            inStream.Read(bytes, 0, length);

            DeserializeAutoRepairData(autoRepairData, bytes, ref pos);

            return autoRepairData;
        }

        /// <summary>
        /// Fields go out in the order player hash code, fixer, state; DeserializeAutoRepairData
        /// reads in that order.
        /// </summary>
        static void SerializeAutoRepairData(AutoRepairData data, byte[] bytes, ref int index)
        {
            Protocol.Serialize(data.playerHashCode, bytes, ref index);
            Protocol.Serialize(data.fixer, bytes, ref index);
            Protocol.Serialize(data.state, bytes, ref index);
        }

        static void DeserializeAutoRepairData(AutoRepairData data, byte[] bytes, ref int index)
        {
            Protocol.Deserialize(ref data.playerHashCode, bytes, ref index);
            Protocol.Deserialize(ref data.fixer, bytes, ref index);
            Protocol.Deserialize(ref data.state, bytes, ref index);
        }

        /// <summary>
        /// 属性赋值
        /// </summary>
        private static void SetPropertyVal(PropertyInfo propertyInfo, object obj,
            ref byte[] bytes, ref int offset)
        {
            // Chooses a branch from the declared property type and reads as many bytes as
            // WriteToMemoryStream writes for that type, advancing offset. A type with no branch
            // here reads nothing and leaves the property as it was.
            Type type = propertyInfo.PropertyType;
            if (type == typeof(Vector3))
            {
                var val = Protocol.DeserializeVector3(bytes, ref offset);
                propertyInfo.SetValue(obj, val, null);
            }
            else if (type == typeof(float))
            {
                var val = Protocol.DeserializeFloat(bytes, ref offset);
                propertyInfo.SetValue(obj, val, null);
            }
            else if (type == typeof(int))
            {
                var val = Protocol.DeserializeInt(bytes, ref offset);
                propertyInfo.SetValue(obj, val, null);
            }
            else if (type == typeof(short))
            {
                var val = Protocol.DeserializeShort(bytes, ref offset);
                propertyInfo.SetValue(obj, val, null);
            }
            else if (type == typeof(byte))
            {
                var val = Protocol.DeserializeByte(bytes, ref offset);
                propertyInfo.SetValue(obj, val, null);
            }
            else if (type == typeof(string))
            {
                // Strings carry a two-byte prefix holding the UTF-8 byte count, not the character
                // count. Offset is moved past the text by hand because GetString does not advance
                // it; a string of two three-byte characters has prefix 6 and moves offset by 6.
                var len = Protocol.DeserializeShort(bytes, ref offset);
                var val = Encoding.UTF8.GetString(bytes, offset, len);
                propertyInfo.SetValue(obj, val, null);
                offset += len;
            }
            else if (type.IsEnum)
            {
                // Enums take one byte, matching the single byte WriteToMemoryStream writes for
                // them.
                var val = Protocol.DeserializeByte(bytes, ref offset);
                propertyInfo.SetValue(obj, val, null);
            }
            else if (type.IsArray)
            {
                if (type == typeof(byte[]))
                {
                    // Byte arrays carry a one-byte length, so they hold 0–255 elements, each read
                    // as one byte.
                    var arrayLen = Protocol.DeserializeByte(bytes, ref offset);
                    var val = new byte[arrayLen];
                    for (int i = 0; i < arrayLen; i++)
                    {
                        val[i] = Protocol.DeserializeByte(bytes, ref offset);
                    }
                    propertyInfo.SetValue(obj, val, null);
                }
            }
        }

        /// <summary>
        /// Writes one property's value in the per-type layout that SetPropertyVal reads. Vector3,
        /// float, int and short go through Protocol's serializers, and a byte is written raw.
        /// </summary>
        static void WriteToMemoryStream(Stream memoryStream, object obj, PropertyInfo propertyInfo)
        {
            var data = propertyInfo.GetValue(obj, null);
            Type type = propertyInfo.PropertyType;
            if (type == typeof(Vector3))
            {
                var buffer = Protocol.SerializeVector3((Vector3)data);
                memoryStream.Write(buffer, 0, buffer.Length);
            }
            else if (type == typeof(float))
            {
                var buffer = Protocol.SerializeFloat((float)data);
                memoryStream.Write(buffer, 0, buffer.Length);
            }
            else if (type == typeof(int))
            {
                var buffer = Protocol.SerializeInt((int)data);
                memoryStream.Write(buffer, 0, buffer.Length);
            }
            else if (type == typeof(short))
            {
                var buffer = Protocol.SerializeShort((short)(data));
                memoryStream.Write(buffer, 0, buffer.Length);
            }
            else if (type == typeof(byte))
            {
                memoryStream.WriteByte((byte)data);
            }
            else if (type == typeof(string))
            {
                // A null string makes Encoding.UTF8.GetBytes throw. The prefix holds the encoded
                // byte count, which the reader uses to slice the text back out.
                var str = (string)data;
                var strBytes = Encoding.UTF8.GetBytes(str);
                var buffer = Protocol.SerializeShort((short)(strBytes.Length));
                memoryStream.Write(buffer, 0, buffer.Length);
                memoryStream.Write(strBytes, 0, strBytes.Length);
            }
            else if (type.IsEnum)
            {
                // Unboxing to byte succeeds only when the enum's underlying type is byte; an enum
                // with any other underlying type throws InvalidCastException here.
                memoryStream.WriteByte((byte)data);
            }
            else if (type.IsArray)
            {
                // Arrays of any other element type match IsArray but not this check, so nothing is
                // written and nothing is thrown. SetPropertyVal likewise reads nothing for them.
                if (type == typeof(byte[]))
                {
                    byte[] bytes = (byte[])data;
                    // The limit is byte.MaxValue because the length goes out in one byte. A
                    // 300-element array throws with the message "array Length 300 greater than
                    // 255".
                    if (bytes.Length <= byte.MaxValue)
                    {
                        memoryStream.WriteByte((byte)(bytes.Length));
                        for (var i = 0; i < bytes.Length; i++)
                        {
                            memoryStream.WriteByte(bytes[i]);
                        }
                    }
                    else
                    {
                        throw new Exception(string.Format("array Length {1} greater than {0}",
                            byte.MaxValue, bytes.Length));
                    }
                }
            }
            else
            {
                // Any other non-array type, such as a long or bool property, stops serialization
                // with an exception that names the type. SetPropertyVal has no matching check and
                // reads nothing for such a type.
                throw new Exception(string.Format("type:{0} Not Support ", type));
            }
        }
    }
}
