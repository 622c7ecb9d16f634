/*
 * Sequences background-music fades as a queue of BgmTask entries, of which only the head is ever
 * run. The Request methods look at what the head is doing (nothing, a Stop or a Play) to decide
 * whether to drop pending tasks, whether to keep the running one, and which new Stop/Play tasks to
 * append. Update steps the head and removes it once it reports completion. Each Update call does
 * at most one task step, so queued tasks run strictly one after another in order.
 */
using UnityEngine;

namespace Game.System
{
	public class BgmTaskScheduler
	{
		/// <summary>
		/// Queue of fades. Index 0 is the task currently being run, and everything after it waits.
		/// </summary>
		private global::System.Collections.Generic.List<BgmTask>	 bgmTaskList;

		public BgmTaskScheduler()
		{
			bgmTaskList = new global::System.Collections.Generic.List<BgmTask>();		
		}

		public void Update()
		{
			if(bgmTaskList.Count <= 0)
			{
				return ;
			}

			// Only the head is stepped. A return value of 1 means it has finished, so it is
			// dropped and the next task starts on the following call.
			int state = bgmTaskList[0].Update();

			if(state == 1)
			{
				StepNextTask();
			}
		}

		public void RequestPlay(AudioSource audioSource, AudioClip audioClip, float volume, float fadeTime)
		{
			if(bgmTaskList.Count == 0) // 待機中
			{
				// Clip names are compared rather than clip references, so a request for the track
				// already playing is ignored and does not restart it.
				if(audioSource.isPlaying && audioSource.clip.name == audioClip.name)
				{
					return ;
				}

				if(audioSource.isPlaying)
				{
					//FadeOut.
					AddStopSchedule(audioSource, fadeTime);
					// Stop is queued before Play, so the current track fades out completely before
					// the new one begins.
					AddPlaySchedule(audioSource, audioClip, volume, fadeTime);
				}
				else
				{
					AddPlaySchedule(audioSource, audioClip, volume, fadeTime);
				}
			}
			else if(bgmTaskList[0].order == BgmTask.Order.Stop) // 割り込み停止処理（FadeOut) 中に、Play依頼を受けたとき。
			{
				if(audioSource.clip.name == audioClip.name) // 同じBGMなら、FadeOut処理を途中から始める
				{
					// Clearing with the default of true also removes the running Stop, so the
					// fade-out is abandoned and the fresh Play task becomes the head.
					DeleteAllSchedule();
					AddPlaySchedule(audioSource, audioClip, volume, fadeTime);
				}
				else
				{
					DeleteAllSchedule(false); // 現在FadeOut中のスケジュールは処理を完了させたいので、残しておく。
					AddPlaySchedule(audioSource, audioClip, volume, fadeTime); // BGM変更を予約する。
				}
			}
			else if(bgmTaskList[0].order == BgmTask.Order.Play) // 割り込み再生処理（FadeIn) 中に、Play依頼を受けたとき。
			{
				// The running task's own clip is compared, since it is set on the source only on its
				// first Update.
				if(bgmTaskList[0].audioClip.name == audioClip.name) // 同じBGMなら特に行うことはない。（そのままFadeIn処理を続ける）
				{
					DeleteAllSchedule(false);
				}
				else // 違うBGMなら、FadeIn処理を即停止した後、元のBGMをFadeOutしてから、新しいBGMの再生待ちに入りたい。
				{
					// Both the running Play and anything queued are discarded before a Stop and
					// the new Play are queued. For example, queue [Play A] becomes [Stop, Play B].
					DeleteAllSchedule();
					AddStopSchedule(audioSource, fadeTime);
					AddPlaySchedule(audioSource, audioClip, volume, fadeTime);
				}
			}
		}

		public void RequestStop(AudioSource audioSource, float fadeTime)
		{
			if(bgmTaskList.Count == 0) // 通常処理（待機中）なら、FadeOut開始（既に停止中で何も行うことがないなら、終了する）。
			{
				if(audioSource.isPlaying)
				{
					AddStopSchedule(audioSource, fadeTime);
				}
				else
				{
					return ;
				}
			}
			else if(bgmTaskList[0].order == BgmTask.Order.Stop) // 割り込み停止処理（FadeOut) 中は、処理が連続で続かないようにしたい。他に処理がないなら、停止処理は１回でいい。
			{
				// Keeps only the running Stop, so a Play queued behind it is cancelled too. For
				// example, queue [Stop, Play B] becomes [Stop].
				DeleteAllSchedule(false);
			}
			else if(bgmTaskList[0].order == BgmTask.Order.Play) // 割り込み再生処理（FadeIn) 中は、即割り込み停止処理（FadeOut) させたい。
			{
				DeleteAllSchedule(true);
				AddStopSchedule(audioSource, fadeTime);
			}
		}

		public void RequestChangeVolume(AudioSource audioSource, float newVolume)
		{
			if(audioSource.isPlaying)
			{
				audioSource.volume = newVolume; // BGMが再生中なら、即Volumeを変更する。
			}

			// The change is pushed into every task in the queue, including the running head.
			foreach(BgmTask currentBgmTask in bgmTaskList)		// 該当BGMのタスクが生成済みで待機していたなら、
			{													// スケジュールされているtaskにもVolumeの変更（FadeIn時は目標Volume、FadeOut時は途中からの再生Volume）を指示する。
				currentBgmTask.ChangeVolume(newVolume);
			}
		}

		// tip: 保留中のスケジュールを破棄するか。（trueの場合、現在実行中のスケジュールも破棄する。）
		private void DeleteAllSchedule(bool isDeleteCurrentTask = true)
		{
			if(isDeleteCurrentTask == true)
			{
				bgmTaskList.Clear();
			}
			else
			{
				// With one task or none there is nothing after the head. With three tasks,
				// RemoveRange(1, 2) leaves only index 0.
				if( 2 <= bgmTaskList.Count)
				{
					bgmTaskList.RemoveRange(1, bgmTaskList.Count-1);
				}
			}
		}

		private void StepNextTask()
		{
			// Keeps RemoveAt(0) from throwing on an empty list.
			if(bgmTaskList.Count <= 0)
			{
				return ;
			}

			bgmTaskList.RemoveAt(0);
		}

		private void AddPlaySchedule(AudioSource audioSource, AudioClip audioClip, float volume, float fadeTime)
		{
			bgmTaskList.Add(BgmTask.CreatePlayTask(audioSource, audioClip, volume, fadeTime));
		}

		private void AddStopSchedule(AudioSource audioSource, float fadeTime)
		{
			bgmTaskList.Add(BgmTask.CreateStopTask(audioSource, fadeTime));
		}
	}
}
