/*
 * Measures elapsed milliseconds from the system clock, scaled by a shared time scale, with a
 * per-instance pause and a global stop. Each instance registers itself in list_ through a weak
 * reference, so the static Start can shift the reference times of every live instance by the
 * stopped span. MakeFreeLance returns an instance kept out of that list. SetTime sets the
 * reference point; the Check and GetTimeLeft methods compare scaled elapsed time against a
 * duration.
 */
using System;
using System.Collections;

public class TimeKeeper
{
	public TimeKeeper()
	{
		SetTime();
		// Drops entries whose instances have been garbage collected before adding this one.
		RemoveFromList(null);
		list_.Add(new WeakReference(this));
	}
	
	private double saveTime_ = 0.0;
	private double progressTime_ = 0.0;
	private double saveScaleChangeTime_ = 0.0;
	static private ArrayList list_ = new ArrayList();
	
	static private double stopTime_ = 0.0;
	static private bool stop_ = false;
	
	static private float timeScale_ = 1.0f;
	private float saveTimeScale_ = 1.0f;
	
	private bool isPause_ = false;
	private double pauseTime_ = 0.0;
	
	static public void Stop()
	{
		if (!stop_)
		{
			stopTime_ = GetNowTime();
			stop_ = true;
		}
	}

	static public void Start()
	{
		if (stop_)
		{
			double now = GetNowTime();
			double deff = now - stopTime_;

			// Moving both reference times forward by the stopped span keeps that span out of
			// elapsed time.
			foreach( WeakReference entry in list_ ) {
				TimeKeeper time = entry.Target as TimeKeeper;
				if (time == null) {
					continue;
				}
				time.saveTime_ += deff;
				time.saveScaleChangeTime_ += deff;
			}
			
			stop_ = false;
		}
	} 
	
	static public void Speed( float _timeScale )
	{
		if( _timeScale < 1.0f ) {
			timeScale_ = 1.0f;
		}
		
		timeScale_ = _timeScale;
	} 

	static private double GetNowTime()
	{
		long ticks = DateTime.Now.Ticks;
		// A tick is 100 ns, so dividing by 10000 gives whole milliseconds.
		return ( double )( ticks / 10000 );
	}
	
	static public TimeKeeper MakeFreeLance()
	{
		TimeKeeper keeper = new TimeKeeper(); 
		// Once out of list_, this instance's times are never shifted by the global Start.
		RemoveFromList(keeper);
		return keeper; 
	}

	static private void RemoveFromList( TimeKeeper _keeper )
	{
		for (int i = list_.Count - 1; i >= 0; --i) {
			object target = ((WeakReference)list_[i]).Target;
			if (target == null || target == _keeper) {
				list_.RemoveAt(i);
			}
		}
	}
	
	public void SetTime()
	{
		saveTime_ = GetNowTime();
		progressTime_ = 0.0;
		saveTimeScale_ = timeScale_;
		saveScaleChangeTime_ = GetNowTime();
	} 
	
	public bool CheckPassageMillis( int _assignedTime )
	{
		// Reports false while stopped or paused, however much time has passed.
		if (stop_ || isPause_) {
			return false;
		}

		double endTime = saveTime_ + _assignedTime;
		return ( GetTime() >= endTime );
	} 
	
	public bool CheckPassageSeconds( double _assignedTime )
	{
		if (stop_ || isPause_) {
			return false;
		}
		double endTime = saveTime_ + _assignedTime * 1000.0;
		return ( GetTime() >= endTime );
	} 
	
	public double GetTimeLeftMillis( int _assignedTime )
	{	
		if (stop_) {
			return (double)_assignedTime + saveTime_ - GetStopTime();
		}
		if (isPause_) {
			return (double)_assignedTime + saveTime_ - GetPauseTime();
		}

		return (double)_assignedTime + saveTime_ - GetTime();
	}
	
	public double GetTimeLeftSeconds( double _assignedTime )
	{
		if (stop_) {
			return _assignedTime + ( saveTime_ - GetStopTime() ) / 1000;
		}
		if (isPause_) {
			return _assignedTime + ( saveTime_ - GetPauseTime() ) / 1000;
		}
		return _assignedTime + ( saveTime_ - GetTime() ) / 1000;
	}
	
	private double GetTime()
	{
		// On a scale change, the span since the last change is banked into progressTime_ at the
		// old scale.
		if( saveTimeScale_ != timeScale_ ) {
			progressTime_ += ( ( saveScaleChangeTime_ - GetNowTime() ) * saveTimeScale_ );
			saveTimeScale_ = timeScale_;
			saveScaleChangeTime_ = GetNowTime();
		}
		
		double now = progressTime_ + ( ( saveScaleChangeTime_ - GetNowTime() ) * timeScale_ );

		// Returns saveTime_ plus scaled elapsed time. Example: with saveTime_ 1000, scale 2 and
		// 500 ms elapsed, it returns 2000, so CheckPassageMillis(1000) is true.
		return saveTime_ - now;
	
	}

	private double GetStopTime()
	{
		if( saveTimeScale_ != timeScale_ ) {
			progressTime_ += ( ( saveScaleChangeTime_ - GetNowTime() ) * saveTimeScale_ );
			saveTimeScale_ = timeScale_;
			saveScaleChangeTime_ = GetNowTime();
		}
		
		// Measures up to stopTime_ instead of now, so the remaining time holds still while
		// stopped.
		double now = progressTime_ + ( ( saveScaleChangeTime_ - stopTime_ ) * timeScale_ );

		return saveTime_ - now;
	}

	public void Pause()
	{
		if (!isPause_) {
			pauseTime_ = GetNowTime();
			isPause_ = true;
		}
	}

	public void Resume()
	{
		if (isPause_) {
			double now = GetNowTime();
			// Same shift as the global Start, applied only to this instance.
			double deff = now - pauseTime_;
			saveTime_ += deff;
			saveScaleChangeTime_ += deff;
			isPause_ = false;
		}
	}

	private double GetPauseTime()
	{
		if( saveTimeScale_ != timeScale_ ) {
			progressTime_ += ( ( saveScaleChangeTime_ - GetNowTime() ) * saveTimeScale_ );
			saveTimeScale_ = timeScale_;
			saveScaleChangeTime_ = GetNowTime();
		}
		
		double now = progressTime_ + ( ( saveScaleChangeTime_ - pauseTime_ ) * timeScale_ );
		
		return saveTime_ - now;
	}
};
