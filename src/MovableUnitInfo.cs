/*
 * Synchronises a unit's planar position and yaw over Photon in a compact form and smooths them on
 * receiving clients. The sender packs x and z into shorts and yaw into a byte. The server applies
 * received values directly, while other clients push them into a five-slot, newest-first history.
 * UpdateClient interpolates from that history at a fixed delay behind network time. WriteCurrent
 * and the write path also record local states, whose time gates interpolation.
 */
using UnityEngine;

public class MovableUnitInfo : IPunObservable
{
    private const float MaxShort = 32767.0f;
    /// <summary>
    /// Coordinates are scaled as if they lie within ±20 units, so one short step is about 0.0006
    /// units.
    /// </summary>
    private const float MaxMapSize = 20.0f;

    int _TimestampCount = 0;

    struct State
    {
        public double Timestamp;
        public Vector3 Position;
        public Quaternion Rotation;

        public override string ToString()
        {
            return "time: " + Timestamp.ToString("f3") + "; position: " + Position.ToString("f2");
        }
    }

    MovableUnit _Owner;
    int _Count = 0;

    double _LastLocalTime = 0.0;

    /// <summary>
    /// The newest state is at index 0; older ones shift toward the end and the oldest drops off.
    /// </summary>
    State[] _BufferedState = new State[5];

    public MovableUnitInfo(MovableUnit owner)
    {
        _Owner = owner;

        _BufferedState[0].Position = _Owner.TM.localPosition;
        _BufferedState[0].Rotation = _Owner.TM.localRotation;
    }

    public void WriteCurrent()
    {
        if (_Owner.NetView.ClientSerialization)
        {
            _LastLocalTime = PhotonNetwork.time;
            AddToBuffer(_Owner.TM.localPosition, _Owner.TM.localRotation, _LastLocalTime);
        }
    }

    public void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
    {
        if (stream.isWriting)
        {
            if (_Owner.NetView.ClientSerialization)
            {
                _LastLocalTime = PhotonNetwork.time;
                AddToBuffer(_Owner.TM.localPosition, _Owner.TM.localRotation, _LastLocalTime);
            }

            // Height is not sent; the receiver rebuilds the position with y = 0.
            stream.SendNext(ToShort(_Owner.TM.localPosition.x));
            stream.SendNext(ToShort(_Owner.TM.localPosition.z));

            // Yaw is quantized to a byte, about 1.4° per step.
            stream.SendNext(FromAngle(_Owner.TM.localEulerAngles.y));
        }
        else if (!_Owner.NetView.ClientSerialization)
        {
            var x = FromShort((short)stream.ReceiveNext());
            var z = FromShort((short)stream.ReceiveNext());

            var pos = new Vector3(x, 0f, z);
            var rot = Quaternion.Euler(0f, ToAngle((byte)(stream.ReceiveNext())), 0f);

            if (World.IsServer)
            {
                _Owner.TM.localPosition = pos;
                _Owner.TM.localRotation = rot;
            }
            else
            {
                AddToBuffer(pos, rot, info.timestamp);
            }
        }
    }

    private void AddToBuffer(Vector3 pos, Quaternion rot, double timestamp)
    {
        // Only strictly newer timestamps are accepted, so late or duplicate packets are dropped.
        if (_BufferedState[0].Timestamp < timestamp)
        {
            for (int i = _BufferedState.Length - 1; i >= 1; i--)
            {
                _BufferedState[i] = _BufferedState[i - 1];
            }

            _BufferedState[0].Timestamp = timestamp;
            _BufferedState[0].Position = pos;
            _BufferedState[0].Rotation = rot;
            _TimestampCount = Mathf.Min(_TimestampCount + 1, _BufferedState.Length);
        }
    }

    public static byte FromAngle(float value)
    {
        // Example: 90° gives 255 × 90 / 360 = 63.75, truncated to 63, and ToAngle(63) returns
        // about 88.9°.
        return (byte)(255f * value / 360f);
    }

    public static float ToAngle(byte value)
    {
        return 360f * value / 255f;
    }

    private short ToShort(float value)
    {
        // Example: x = 10 gives 32767 × 10 / 20 = 16383.5, truncated to 16383, and
        // FromShort(16383) returns about 9.9997.
        return (short)(MaxShort * value / MaxMapSize);
    }

    private float FromShort(short value)
    { 
        return value * MaxMapSize / MaxShort;
    }

    public void Reset()
    {
    }

    public void UpdateClient()
    {
        if (_Owner.NetView.ClientSerialization)
        {
            return;
        }

        // Skips when the second-newest buffered state is older than the last locally recorded
        // time, so it waits until two states newer than local recording exist.
        if (_BufferedState[1].Timestamp < _LastLocalTime)
        {
            return;
        }

        // Renders a fixed delay in the past, so a newer state is usually there to interpolate
        // toward.
        double interpolationTime = PhotonNetwork.time - NetworkPingCounter.InterpolationTime;

        // If even the newest state is older than that time, the unit keeps its current transform.
        if (_BufferedState[0].Timestamp >= interpolationTime)
        {
            for (int i = 0; i < _TimestampCount; i++)
            {
                // Picks the newest state at or before the interpolation time, or else the oldest
                // buffered one, and pairs it with the next newer state.
                if (_BufferedState[i].Timestamp <= interpolationTime || i == _TimestampCount - 1)
                {
                    var rhs = _BufferedState[Mathf.Max(i - 1, 0)];
                    var lhs = _BufferedState[i];

                    double length = rhs.Timestamp - lhs.Timestamp;
                    float t = 0.0f;
                    if (length > 0.0001)
                    {
                        // Example: older state at 10.0, newer at 10.2 and interpolation time 10.05
                        // give t = 0.05 / 0.2 = 0.25. When i is 0 both ends are the same state, so
                        // t and speed stay 0.
                        t = (float)((interpolationTime - lhs.Timestamp) / length);
                    }

                    // Speed is the distance between the two states divided by their time gap,
                    // written to the owner's Speed property.
                    _Owner.Speed = length > 0.0001? (rhs.Position - lhs.Position).magnitude / (float)length : 0.0f;
                    _Owner.TM.localPosition = Vector3.Lerp(lhs.Position, rhs.Position, t);
                    _Owner.TM.localRotation = Quaternion.Slerp(lhs.Rotation, rhs.Rotation, t);
                    break;
                }
            }
        }
    }
}
