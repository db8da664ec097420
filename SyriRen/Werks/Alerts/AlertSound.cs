using System;
using System.Media;
using System.Reflection;
using System.Threading;
using System.Globalization;
using SyriRen.Logging;
using Telerik.WinControls;

namespace SyriRen.Werks.Alerts
{
   /// <summary>
   /// Base for every alert sound. A sound plays on only one thread at a time: the lock is held for
   /// the whole of a synchronous play and of an async play, and a play request that finds the lock
   /// busy is dropped rather than queued.
   /// </summary>
   public abstract class AlertSound
   {
      private string m_id;
      private string m_displayName;
      private SoundPlayer m_player = new SoundPlayer();
      private object m_lock = new object();
      private volatile Thread m_asyncSoundThread;

      public AlertSound()
      {
         
      }
      public AlertSound(string soundId)
      {
         m_id = soundId;
      }
      public AlertSound(string soundId, string soundDisplayName)
      {
         m_id = soundId;
         m_displayName = soundDisplayName;
      }

      #region Properties
      public string Id
      {
         get { return m_id; }
      }
      public string DisplayName
      {
         get { return m_displayName; }
         set { m_displayName = value; }
      }

      protected SoundPlayer Player
      {
         get { return m_player; }
      }
      #endregion
      
      public virtual bool CanPlaySound
      {
         get { return true; }
      }
      
      protected virtual void PrepareToPlay()
      {
         m_player.Stop();
      }

      public virtual void PlaySync()
      {
         if (!CanPlaySound)
            return;
         // TryEnter instead of Enter, so a caller never blocks behind a sound that is already
         // playing; the request is simply skipped.
         if (!Monitor.TryEnter(m_lock))
            return;
         try
         {
            // A non-null thread means an async play has started but its thread may not yet hold
            // the lock, so this call must not start a second sound.
            if (m_asyncSoundThread != null)
               return;

            PrepareToPlay();
            m_player.PlaySync();
         }
         catch(Exception ex)
         {
            G.WerksEventLog.Write(LogLevel.Error, string.Format(CultureInfo.InvariantCulture, "AlertSound: Unexpected error in {0}: {1}", MethodBase.GetCurrentMethod().Name, ex));
         }
         finally
         {
            Monitor.Exit(m_lock);
         }
      }
      /// <summary>
      /// Returns at once; the sound plays on a background thread that takes the same lock, so any
      /// PlaySync or PlayAsync made while it plays is ignored.
      /// </summary>
      public virtual void PlayAsync()
      {
         if (!CanPlaySound)
            return;
         if (!Monitor.TryEnter(m_lock))
            return;

         try
         {
            if (m_asyncSoundThread != null)
               return;

            PrepareToPlay();

            // Create and launch a playback thread
            // Note: Do not use Task object - that library uses a Thread pool feature where the same thread may be
            // used and re-used for multiple operations.  Such a pool'ed thread would not see changes we make to
            // the Thread object such as "Name" and "IsBackground".
            m_asyncSoundThread = new Thread(PlayAsyncThread);

            // Optimize and change performance-relevant parameters
            m_asyncSoundThread.Name = "AlertSound.PlayAsyncThread";
            // Background so a sound still playing does not keep the process alive at exit.
            m_asyncSoundThread.IsBackground = true;

            // Keep the launching and checking for creation atomic so that we don't leak any threads
            lock (G.Lock_ThreadCreation)
            {
               // The thread is assigned before Start, so a second caller already sees it as
               // non-null and returns instead of creating another thread.
               m_asyncSoundThread.Start();
            }
         }
         catch (Exception ex)
         {
            G.WerksEventLog.Write(LogLevel.Error, string.Format(CultureInfo.InvariantCulture, "AlertSound: Unexpected error in {0}: {1}", MethodBase.GetCurrentMethod().Name, ex));
         }
         finally
         {
            Monitor.Exit(m_lock);
         }
      }

      /// <summary>
      /// Play sound on an async thread
      /// </summary>
      private void PlayAsyncThread()
      {
         bool lockTaken = false;         

         try
         {
            // Waits for the launching call to release the lock, then holds it for the whole
            // playback.
            Monitor.Enter(m_lock, ref lockTaken);

            // If for some reason the Player operation throws an exception we want to be sure we can recover and try again later - hence
            //  the additional try/catch we are setting up here.  The first try/finally is necessary to protect against unknown exceptions
            //  which may not be recoverable...
            try
            {
               m_player.PlaySync();
            }
            catch (Exception ex)
            {
               G.WerksEventLog.Write(LogLevel.Error, string.Format(CultureInfo.InvariantCulture, "AlertSound: Unexpected error in {0}: {1}", MethodBase.GetCurrentMethod().Name, ex));
            }

            // Cleared while the lock is still held, and even after a playback error, so the next
            // play request is not blocked forever.
            m_asyncSoundThread = null;
         }
         finally
         {
            if (lockTaken)
               Monitor.Exit(m_lock);
         }
      }
   }
}
