/*
 * Keeps up to ten challenges as byte arrays in the order they were registered, oldest in slot 0
 * and newest at m_indexEnd, so a later challenge can be checked against them. RegisterChallenge
 * appends a copy and drops the oldest entry once all ten slots are used. ValidateChallenge throws
 * UnauthorizedAccessException when a challenge is absent, and RevokeChallenge removes one entry
 * and closes the gap. All access to the array and the end index goes through m_lock. C# lock lets
 * the same thread take it again, so nested calls from RegisterChallenge and RevokeChallenge into
 * the private helpers do not block.
 */
using System;
using System.Globalization;



namespace SyriRen.UPnP.Authentication
{
    class OutstandingChallenges
    {

        #region members

        /// <summary>
        /// Fixed capacity: registering an eleventh distinct challenge evicts the one in slot 0.
        /// </summary>
        private const int OUTSTANDING_CHALLENGE_QUEUE_SIZE = 10;
        /// <summary>
        /// Slots 0 through m_indexEnd hold live challenges in registration order; slots above
        /// m_indexEnd are null.
        /// </summary>
        private byte[][] m_outstandingChallenges = new byte[OUTSTANDING_CHALLENGE_QUEUE_SIZE][];
        /// <summary>
        /// Index of the newest live entry, so the count is m_indexEnd + 1; -1 means empty, and
        /// after three registrations it is 2.
        /// </summary>
        private int m_indexEnd = -1;

        /// <summary>
        /// Guards both the array and m_indexEnd, which must change together.
        /// </summary>
        private object m_lock = new Object();
  
		#endregion members

		#region functions



        /// <summary>
        /// OutstandingChallenges contructor
        /// </summary>
        internal OutstandingChallenges()
        {
            for (int i = 0; i < OUTSTANDING_CHALLENGE_QUEUE_SIZE; i++)
            {
                m_outstandingChallenges[i] = null;
            }
        }


        /// <summary>
        /// Verifies that the challenge is an outstanding challenge
        /// </summary>
        /// <param name="challenge"></param>
        internal void ValidateChallenge(byte[] challenge)
        {
            if ( challenge == null || challenge.Length < 1)
            {
                string message = string.Format(CultureInfo.InvariantCulture, "null is an invalid challenge");
                throw new System.ArgumentException(message, "challenge");
            }

            // Finding a challenge does not remove it, so the same challenge keeps validating until
            // it is revoked or expired.
            int jndex = FindChallengeIndex(challenge);

            if (jndex < 0)
            {
                string message = string.Format(CultureInfo.InvariantCulture, "Invalid challenge in authentication code. Challenge is not an oustanding challenge or has expired.");
                throw new System.UnauthorizedAccessException(message);

            }
        }

        /// <summary>
        /// Adds the challenge to the outstanding challenges
        /// </summary>
        /// <param name="challenge"></param>
        internal void RegisterChallenge(byte[] challenge)
        {

            if ( challenge == null || challenge.Length < 1)
            {
                string message = string.Format(CultureInfo.InvariantCulture, "null is an invalid challenge");
                throw new System.ArgumentException(message, "challenge");
            }

            lock (m_lock)
            {
                // A duplicate registration returns early without moving the entry to the newest
                // position, so it keeps its original age.
                int jndex = FindChallengeIndex(challenge);

                if (jndex >= 0)
                {
                    return;
                }

                // is the list is full, expire the oldest challenge
                if (m_indexEnd == OUTSTANDING_CHALLENGE_QUEUE_SIZE - 1)
                {
                    // When full, m_indexEnd is 9; removing slot 0 shifts the rest down and leaves
                    // it at 8, so the increment below places the new entry at 9.
                    ExpireOldestChallenge();
                }

                m_indexEnd++;

                int challengeBufferSize = challenge.Length;

                // The stored array is a copy, so later changes to the caller's array do not alter
                // the outstanding challenge.
                m_outstandingChallenges[m_indexEnd] = new byte[challengeBufferSize];
                System.Buffer.BlockCopy(challenge, 0, m_outstandingChallenges[m_indexEnd], 0, challengeBufferSize);
            }


        }


        /// <summary>
        /// Revokes the given challenge
        /// </summary>
        internal void RevokeChallenge(byte[] challenge)
        {
            lock (m_lock)
            {
                // Null, empty or unknown challenges, and revoking from an empty list, are silently
                // ignored rather than thrown.
                if (challenge == null || challenge.Length < 1 || m_indexEnd < 0)
                {
                    return;
                }

                // it is the latest challenge short circuit the indexing

                if (AuthenticationAlgorithms.CompareByteArrays(m_outstandingChallenges[m_indexEnd], challenge))
                {
                    // The newest entry has nothing after it, so it is nulled without a shift.
                    m_outstandingChallenges[m_indexEnd] = null;
                    m_indexEnd--;
                }
                else
                {
                    int jndex = FindChallengeIndex(challenge);

                    if (jndex >= 0)
                    {
                        RevokeChallengeByIndex(jndex);
                    }
                }
            }
        }

        /// <summary>
        /// Returns the index of the challenge, or -1 when it is not outstanding
        /// </summary>
        /// <param name="challenge"></param>
        /// <returns></returns>
        private int FindChallengeIndex(byte[] challenge)
        {
            if (challenge == null || challenge.Length < 1)
            {
                return -1;
            }

            int jndex = -1;
            lock (m_lock)
            {
                // The scan stops at the first match; since duplicates are never registered, there
                // is at most one.
                for (int i = 0; i <= m_indexEnd && jndex < 0; i++)
                {
                    if (AuthenticationAlgorithms.CompareByteArrays(m_outstandingChallenges[i], challenge))
                    {
                        jndex = i;
                    }
                }
            }

            return jndex;
        }

        /// <summary>
        /// Removes the challenge at the given index and shifts the newer ones down
        /// </summary>
        /// <param name="index"></param>
        private void RevokeChallengeByIndex(int index)
        {
            lock (m_lock)
            {
                // Callers pass either a found index or 0 when the list is full, so this range
                // check only fails on misuse.
                if (index < 0 || index > m_indexEnd)
                {
                    string message = string.Format(CultureInfo.InvariantCulture, "index given to RevokeChallengeByIndex is out of range");
                    throw new System.ArgumentException(message, "index");
                }

                // For example, with m_indexEnd 3 and index 1, slots 2 and 3 move to 1 and 2, slot
                // 3 is nulled and m_indexEnd becomes 2, so the age order is kept.
                for (int i = index; i < m_indexEnd; i++)
                {
                    m_outstandingChallenges[i] = m_outstandingChallenges[i + 1];
                }

                m_outstandingChallenges[m_indexEnd] = null;
                m_indexEnd--;
            }
        }

        /// <summary>
        /// Expires the oldest challenge
        /// </summary>
        private void ExpireOldestChallenge()
        {
            // Slot 0 is always the oldest entry because new entries are appended at the end and
            // removals shift later entries down.
            RevokeChallengeByIndex(0);
        }

		#endregion functions
	}
}
