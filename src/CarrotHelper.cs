/*
 * Collects static helpers for a Unity game: a moving-average float, clamped range mapping and a
 * capped follow step built on it, squared distances with segment, circle and rectangle tests, a
 * shared draw-without-replacement index pool, and sets of distinct random integers. Another group
 * packs data into Color32 values and back: ints as four 4-bit channels, floats as their four raw
 * bytes, and byte arrays four to a colour. ToByteArray followed by ToVector3 or ToQuaternion
 * reverses the Vector3 and Quaternion packing. The only shared state is the static index list,
 * which SetupRandomIndex must fill before PickRandomIndex draws from it.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public static class CarrotHelper {

    // ----------------------------------------------------------------------
    public class SmoothFloat {

        /// <summary>
        /// Window length; SetCurrent needs it to be at least 1, since it writes History[SmoothCount
        /// - 1].
        /// </summary>
        private int SmoothCount;
        /// <summary>
        /// The last SmoothCount inputs, oldest at index 0.
        /// </summary>
        private float[] History;
        /// <summary>
        /// Cached mean of History, so reading SmoothedNumber does no work.
        /// </summary>
        private float smoothedNumber;

        public SmoothFloat(int smoothCount, float initNumber) {
            Init(smoothCount, initNumber);
        }

        public void Init(int smoothCount, float number) {
            // Unlike Reset, Init allocates a new History, so it can also change the window length.
            SmoothCount = smoothCount;
            History = new float[SmoothCount];

            // Filling the whole window with the start value makes the mean equal it at once
            // instead of ramping up from zero.
            for (int i = 0; i < SmoothCount; i++)
                History[i] = number;

            smoothedNumber = number;
        }

        public void Reset(float number) {
            for (int i = 0; i < SmoothCount; i++)
                History[i] = number;

            smoothedNumber = number;
        }

        public void SetCurrent(float number) {
            // Shifts every kept value one slot toward index 0, dropping the oldest, and sums them
            // in the same pass. Example: a window of 3 holding 0, 0, 0 becomes 0, 0, 3 after
            // SetCurrent(3), with mean 1; another SetCurrent(3) gives 0, 3, 3 and mean 2.
            float newSmoothedX = 0;
            for (int i = 0; i < (SmoothCount - 1); i++) {
                History[i] = History[i + 1];
                newSmoothedX += History[i];
            }
            History[SmoothCount - 1] = number;
            newSmoothedX += number;
            smoothedNumber = newSmoothedX / SmoothCount;
        }

        public float SmoothedNumber {
            get { return smoothedNumber; }
        }
    }

    // ----------------------------------------------------------------------
    public static float faktorAusProzentualenAnteilen(float vonWert, float bisWert, float vergleichsWert) {
        // Maps vergleichsWert linearly from the range vonWert to bisWert onto 0 to 1, clamped at
        // both ends. Example: a range of 2 to 6 with 3 gives (3 - 2) / (6 - 2) = 0.25, while 1
        // gives 0 and 7 gives 1.
        if (vergleichsWert < vonWert)
            return 0;

        if (vergleichsWert > bisWert)
            return 1;

        // With equal bounds, a value that passed both checks equals them, so it counts as fully
        // reached instead of dividing by zero.
        if ((bisWert - vonWert) == 0)
            return 1;

        return (vergleichsWert - vonWert) / (bisWert - vonWert);
    }

    // ----------------------------------------------------------------------
    public static Vector2 linearVector2DDamping(
        Vector2 currentVector,
        Vector3 vectorIn,
        float movementSpeed,
        float distanceLimit,
        float deltatime)
    {
        // Only x and z of vectorIn are used, and its z becomes the 2D y.
        Vector2 _v = new Vector2(vectorIn.x, vectorIn.z);
        Vector2 distVec = _v - currentVector;

        float distance = distVec.magnitude;

        // A zero distance would divide by zero in the normalisation below, and the follower is
        // already there.
        if(distance == 0)
            return currentVector;

        distVec = distVec / distance;

        Vector2 dampVec = new Vector2();

        // Any gap beyond distanceLimit is closed at once through dampVec, so afterwards the
        // follower trails by at most distanceLimit; the rest of the gap is then treated as exactly
        // distanceLimit.
        if (distance > distanceLimit)
        {
            dampVec = distVec * (distance - distanceLimit);
            distance = distanceLimit;
        }

        // Step length is movementSpeed * deltatime, scaled by where the gap lies between 0.1 and
        // distanceLimit, so motion slows near the target and stops inside 0.1; Mathf.Min prevents
        // overshoot. Example: follower (0,0), vectorIn (0,0,10), limit 4, speed 2 and deltatime
        // 0.5 give dampVec (0,6), factor 1, step 1 and result (0,7).
        Vector2 velocity = distVec * Mathf.Min(distance, CarrotHelper.faktorAusProzentualenAnteilen(0.1F, distanceLimit, distance) * movementSpeed * deltatime);
        return currentVector + dampVec + velocity;
    }

    // ----------------------------------------------------------------------
    public static float dot2DWithoutNormalization(float x1, float y1, float x2, float y2) {
        return x1*x2 + y1*y2;
    }

    // ----------------------------------------------------------------------
    public static T TryToGetComponent<T>(this Collider collider) {
        // GetComponentInParent checks the collider's own GameObject first, then its ancestors, and
        // returns the first match.
        return collider.GetComponentInParent<T>();
    }

    // ----------------------------------------------------------------------
    public static T TryToGetComponent<T>(this Transform t) {
        return t.GetComponentInParent<T>();
    }

    // ----------------------------------------------------------------------
    public static Rigidbody TryToGetRigidbody(this Collider collider) {
        return collider.GetComponentInParent<Rigidbody>();
    }

    // ----------------------------------------------------------------------
    private static List<int> randomIndexList = new List<int>();

    // ----------------------------------------------------------------------
    public static void SetupRandomIndex(int start, int end) {
        // One static list serves every caller, and a new setup discards anything left undrawn.
        randomIndexList.Clear();

        // Both bounds are inclusive: 3 to 5 adds 3, 4 and 5.
        for (int i = start; i <= end; i++) {
            randomIndexList.Add(i);
        }
    }

    // ----------------------------------------------------------------------
    public static int PickRandomIndex() {
        // Integer Random.Range excludes its maximum, so any remaining entry can come up. Each
        // value is returned at most once per setup, and drawing from an empty pool throws at the
        // indexer.
        int randomPick = UnityEngine.Random.Range(0, randomIndexList.Count);

        int pickedIndex = randomIndexList[randomPick];
        randomIndexList.RemoveAt(randomPick);

        return pickedIndex;
    }

    // ----------------------------------------------------------------------
    public static bool TransformContainsChild(Transform parent, Transform potentialChild) {
        // Enumerating a Transform yields only its direct children, so deeper descendants give
        // false.
        foreach (Transform child in parent) {
            if (child == potentialChild)
                return true;
        }

        return false;
    }

    //######################################################################
    #region --- Distance/Geometric ---

    // ----------------------------------------------------------------------
    /// <summary>
    /// Distance between two 2D points (without beeing squared by square root)
    /// </summary>
    public static float DistanceSquared(Vector2 lhs, Vector2 rhs) {
        // Squared distances sort the same as real ones, so they can be compared against a squared
        // radius without calling Sqrt.
        var x = lhs.x - rhs.x;
        var y = lhs.y - rhs.y;
        return x * x + y * y;
    }

    // ----------------------------------------------------------------------
    /// <summary>
    /// Distance between two 3D points (without beeing squared by square root)
    /// </summary>
    public static float DistanceSquared(Vector3 lhs, Vector3 rhs) {
        var x = lhs.x - rhs.x;
        var y = lhs.y - rhs.y;
        var z = lhs.z - rhs.z;
        return x * x + y * y + z * z;
    }

    // ----------------------------------------------------------------------
    /// <summary>
    /// Calculates the distance between a lineend (l1 and l2) and a point (p).
    /// </summary>
    public static float DistanceOfPointToLineSegment(Vector2 p, Vector2 l1, Vector2 l2, out Vector2 projection)
    {
        var dist = DistanceSquared(l1, l2);

        // A zero-length segment is a single point; returning here also keeps t below from dividing
        // by zero.
        if (dist == 0.0f) {
            projection = l1;
            return Vector2.Distance(p, l1);
        }

        // Consider the line extending the segment, parameterized as l1 + t (l2 - l1).
        // We find projection of point p onto the line. 
        // It falls where t = [(p-l1) . (l2-l1)] / |l2-l1|^2
        var t = Vector2.Dot(p - l1, l2 - l1) / dist;
        // Outside 0 to 1 the perpendicular foot misses the segment, so the nearer endpoint is the
        // closest point.
        if (t < 0.0f) {
            projection = l1;
            return Vector2.Distance(p, l1);
        }
        else if (t > 1.0f) {
            projection = l2;
            return Vector2.Distance(p, l2);
        }

        // Example: p (1,3), l1 (0,0) and l2 (4,0) give dist 16, t = 4 / 16 = 0.25, projection
        // (1,0) and distance 3.
        var proj = l1 + t * (l2 - l1);

        projection = proj;

        return Vector2.Distance(p, proj);
    }

    // ----------------------------------------------------------------------
    public static bool DoesLineIntersectCircle(Vector2 pos, float r, Vector2 l1, Vector2 l2) {
        Vector2 projection;
        // Touching counts as intersecting, since the test is <= r.
        return DistanceOfPointToLineSegment(pos, l1, l2, out projection) <= r;
    }

    // ----------------------------------------------------------------------
    /// <summary>
    /// Checks if rectangle a intersects circle c.
    /// </summary>
    public static bool DoesCircleIntersectRect(Vector2 pos, float r, Rect rec) {
        // The four points are the corners of rec, and the segments below trace its closed outline
        // once.
        Vector2 topLeft = new Vector2(rec.xMin, rec.yMin);
        Vector2 topRight = new Vector2(rec.xMin, rec.yMax);
        Vector2 bottomLeft = new Vector2(rec.xMax, rec.yMin);
        Vector2 bottomRight = new Vector2(rec.xMax, rec.yMax);

        // Contains catches a circle wholly inside the rectangle, which no edge test finds; any
        // other overlap puts some edge within r of pos.
        return rec.Contains(pos)
            || DoesLineIntersectCircle(pos, r, topLeft, topRight)
            || DoesLineIntersectCircle(pos, r, topRight, bottomRight)
            || DoesLineIntersectCircle(pos, r, bottomRight, bottomLeft)
            || DoesLineIntersectCircle(pos, r, bottomLeft, topLeft);
    }

    #endregion

    // ----------------------------------------------------------------------
    public static bool StartsWith(this byte[] thisBytes, byte[] thatBytes) {
        // Only the first thatBytes.Length bytes are compared: an empty prefix matches, and
        // thisBytes must be at least that long or the indexer throws.
        for (int i = 0; i < thatBytes.Length; ++i) {
            if (thisBytes[i] != thatBytes[i]) {
                return false;
            }
        }
        return true;
    }

    // ----------------------------------------------------------------------
    public static int ReadBigEndianInt32(this System.IO.BinaryReader binaryReader) {
        byte[] bytes = new byte[4];

        for (int i = 0; i < 4; ++i) {
            // The stream's most significant byte lands last in the array, so on a little-endian
            // host BitConverter reads a big-endian value. Example: stream bytes 00 00 01 02 give
            // 258.
            bytes[4 - 1 - i] = binaryReader.ReadByte();
        }

        return BitConverter.ToInt32(bytes, 0);
    }

    // ----------------------------------------------------------------------
    public static byte[] ReadAllBytes(this System.IO.BinaryReader reader) {
        byte[] result;

        using (var memoryStream = new System.IO.MemoryStream()) {
            // Reads from the current position to the end of the stream in 4096-byte chunks; Read
            // returns 0 only there, and a reader already at the end yields an empty array.
            var buffer = new byte[4096];
            int count;

            while ((count = reader.Read(buffer, 0, buffer.Length)) != 0) {
                memoryStream.Write(buffer, 0, count);
            }

            result = memoryStream.ToArray();
        }

        return result;
    }

    // ----------------------------------------------------------------------
    public static Color32 ToColor32(this int thisInt) {
        // Keeps the low 16 bits as four 4-bit channels, with r lowest; higher bits are dropped.
        // Example: 0x1234 gives r 4, g 3, b 2 and a 1.
        Color32 color = new Color32(
                                    (byte)((thisInt >> 0) & 15),
                                    (byte)((thisInt >> 4) & 15),
                                    (byte)((thisInt >> 8) & 15),
                                    (byte)((thisInt >> 12) & 15)
                                    );
        return color;
    }

    // ----------------------------------------------------------------------
    public static Color32[] ToColor32Array(this Vector3 v) {
        Color32[] array = new Color32[3];
        // Each float's four bytes, in host order, become r, g, b and a of one colour, giving three
        // colours for x, y and z; the Quaternion overload adds w as a fourth.
        byte[] bytes = System.BitConverter.GetBytes(v.x);
        byte[] bytes2 = System.BitConverter.GetBytes(v.y);
        byte[] bytes3 = System.BitConverter.GetBytes(v.z);
        array[0] = new Color32(bytes[0], bytes[1], bytes[2], bytes[3]);
        array[1] = new Color32(bytes2[0], bytes2[1], bytes2[2], bytes2[3]);
        array[2] = new Color32(bytes3[0], bytes3[1], bytes3[2], bytes3[3]);
        return array;
    }

    // ----------------------------------------------------------------------
    public static Color32[] ToColor32Array(this Quaternion q) {
        Color32[] array = new Color32[4];
        byte[] bytes = System.BitConverter.GetBytes(q.x);
        byte[] bytes2 = System.BitConverter.GetBytes(q.y);
        byte[] bytes3 = System.BitConverter.GetBytes(q.z);
        byte[] bytes4 = System.BitConverter.GetBytes(q.w);
        array[0] = new Color32(bytes[0], bytes[1], bytes[2], bytes[3]);
        array[1] = new Color32(bytes2[0], bytes2[1], bytes2[2], bytes2[3]);
        array[2] = new Color32(bytes3[0], bytes3[1], bytes3[2], bytes3[3]);
        array[3] = new Color32(bytes4[0], bytes4[1], bytes4[2], bytes4[3]);
        return array;
    }

    // ----------------------------------------------------------------------
    public static Color32[] ToColor32Array(this byte[] thisBytes) {
        Color32[] result;

        // byteArrayRest counts full groups of four, and a partial tail gets one more colour with
        // its unused channels left 0. Example: 6 bytes give one full colour plus one holding bytes
        // 4 and 5 in r and g.
        int byteArrayRest = thisBytes.Length / 4;
        if (thisBytes.Length % 4 == 0) {
            result = new Color32[byteArrayRest];
        }
        else {
            result = new Color32[byteArrayRest + 1];
        }

        int j = 0;
        int i = 0;
        Color32 temp;

        for (i = 0; i < byteArrayRest; ++i) {
            temp = new Color32(thisBytes[j], thisBytes[j + 1], thisBytes[j + 2], thisBytes[j + 3]);
            result[i] = temp;
            j = j + 4;
        }

        int rest = thisBytes.Length % 4;

        if (rest > 0) {
            Color temp2 = new Color32();
            switch (rest) {
                case 1: {
                        temp2 = new Color32(thisBytes[thisBytes.Length - 1], 0, 0, 0);
                        break;
                    }

                case 2: {
                        temp2 = new Color32(thisBytes[thisBytes.Length - 2], thisBytes[thisBytes.Length - 1], 0, 0);
                        break;
                    }

                case 3: {
                        temp2 = new Color32(thisBytes[thisBytes.Length - 3], thisBytes[thisBytes.Length - 2], thisBytes[thisBytes.Length - 1], 0);
                        break;
                    }
            }

            result[result.Length - 1] = temp2;
        }


        return result;
    }

    // ----------------------------------------------------------------------
    public static int ToInt(this Color32 thisColor) {
        // Reverses ToColor32 for channels of at most 15. Example: r 4, g 3, b 2 and a 1 give 4 +
        // 48 + 512 + 4096 = 4660.
        int result = 0;

        result |= thisColor.r;
        result |= thisColor.g << 4;
        result |= thisColor.b << 8;
        result |= thisColor.a << 12;

        return result;
    }

    // ----------------------------------------------------------------------
    public static byte[] ToByteArray(this Color32[] thisColors, int pixelOffset, int byteCount) {
        // Byte i comes from colour pixelOffset + i / 4, channel i % 4, in r, g, b, a order.
        // Example: pixelOffset 2 with byteCount 12 reads colours 2 to 4, which ToVector3 turns
        // back into a Vector3.
        byte[] result = new byte[byteCount];

        for (int i = 0; i < byteCount; ++i) {
            switch (i % 4) {
                case 0: {
                        result[i] = thisColors[i / 4 + pixelOffset].r;
                        break;
                    }
                case 1: {
                        result[i] = thisColors[i / 4 + pixelOffset].g;
                        break;
                    }
                case 2: {
                        result[i] = thisColors[i / 4 + pixelOffset].b;
                        break;
                    }
                case 3: {
                        result[i] = thisColors[i / 4 + pixelOffset].a;
                        break;
                    }
            }
        }
        return result;
    }

    // ----------------------------------------------------------------------
    public static Vector3 ToVector3(this byte[] thisBytes) {
        Vector3 result = Vector3.zero;

        // Fewer than 12 bytes give Vector3.zero, and bytes past the first 12 are ignored.
        if (thisBytes.Length >= 12) {
            result = new Vector3(BitConverter.ToSingle(thisBytes, 0), BitConverter.ToSingle(thisBytes, 4), BitConverter.ToSingle(thisBytes, 8));
        }

        return result;
    }

    // ----------------------------------------------------------------------
    public static Quaternion ToQuaternion(this byte[] thisBytes) {
        // Fewer than 16 bytes give identity; otherwise the floats are read in x, y, z, w order.
        Quaternion result = Quaternion.identity;

        if (thisBytes.Length >= 16) {
            result = new Quaternion(BitConverter.ToSingle(thisBytes, 0), BitConverter.ToSingle(thisBytes, 4), BitConverter.ToSingle(thisBytes, 8), BitConverter.ToSingle(thisBytes, 12));
        }

        return result;
    }

    // ----------------------------------------------------------------------
    /// <summary>
    /// Method 1 for generating distinct random integders. O(size)
    /// Use if generating 1/3rd or less of your full range and it is a
    /// problem to use additional memory.
    /// </summary>
    public static int[] DisitnctRandomIntegersReservoir(int size, int range) {
        // Reservoir sampling: values 0 to size - 1 seed the slots, then each later i replaces a
        // random slot with probability size / (i + 1), since integer Random.Range(0, i + 1) yields
        // 0 to i. Example: size 2 and range 4 start as 0, 1; at i 2, a draw of 0 or 1 puts 2 in
        // that slot.
        int[] reservoir = new int[size];

        for (int i = 0; i < size; i++) {
            reservoir[i] = i;
        }

        for (int i = size; i < range; i++) {
            int k = UnityEngine.Random.Range(0, i + 1);
            if (k < size) {
                reservoir[k] = i;
            }
        }

        return reservoir;
    }

    // ----------------------------------------------------------------------
    /// <summary>
    /// Method 2 for generating distinct random integders. The full range is
    /// generated up front and then shuffled selecting the required number of
    /// elements.
    /// Use if generating more than 1/3rd of your full range or you will 
    /// generate a lot of collisions and the random function will be called
    /// a lot.
    /// </summary>
    public static int[] DisitnctRandomIntegersFischer(int size, int range) {
        int[] reservoir = new int[size];

        // array of all the possible numbers range is 0 to "range" exclusive
        int[] sequence = new int[range];
        for (int seqCounter = 0; seqCounter < sequence.Length; seqCounter++) {
            sequence[seqCounter] = seqCounter;
        }

        // Shuffle the array
        // Fisher–Yates shuffle http://en.wikipedia.org/wiki/Fisher–Yates_shuffle
        for (int seqCounter = 0; seqCounter < sequence.Length; seqCounter++) {
            // randomSelection runs from seqCounter to range - 1, so each slot swaps with itself or
            // a later one.
            int randomSelection = UnityEngine.Random.Range(seqCounter, range);
            int tmp = sequence[randomSelection];
            sequence[randomSelection] = sequence[seqCounter];
            sequence[seqCounter] = tmp;
        }

        // Now select the first "n" numbers as the "n" distinct randoms
        for (int reservoirCounter = 0; reservoirCounter < size; reservoirCounter++) {
            // A size above range would index sequence past its end here.
            reservoir[reservoirCounter] = sequence[reservoirCounter];
        }
        return reservoir;
    }

    // ----------------------------------------------------------------------
    public static float SnapToNextIncrement01(float value, float increment) {
        // Rounds value to the nearest multiple of increment. Example: 0.37 with 0.25 gives factor
        // 1.48 and result 0.25, while 0.4 gives 1.6 and 0.5.
        float factor = value / increment;

        float ceil = Mathf.Ceil(factor);
        float floor = Mathf.Floor(factor);

        // floor is used for negatives too, so exact halves round toward positive infinity: -0.125
        // with 0.25 gives factor -0.5 and result 0.
        if ((factor - floor) >= 0.5F) {
            return (ceil) * increment;
        }
        else {
            return (floor) * increment;
        }
    }

}
