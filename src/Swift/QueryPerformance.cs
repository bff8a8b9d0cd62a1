/*
 * Wraps a Stopwatch to measure elapsed time in milliseconds, converting raw ticks with the
 * Stopwatch frequency.
 */
using System.Diagnostics;

namespace Swift{
	public class QueryPerformance    
	{    
		private Stopwatch stopwatch;
		private long frequency;

		public long Frequency
		{
			get{
				return frequency;
			}
		}
		
		public QueryPerformance()
		{			
			stopwatch = new Stopwatch();
            frequency = Stopwatch.Frequency;       
		}   

        //启动"秒表"  
        public void Start()  
        {
			Start(true);
		}
		
		/// <summary>
		/// Start(false) resumes the watch and keeps the time already measured; Start() always
		/// begins from zero.
		/// </summary>
		public void Start(bool reset)  
        {  
            //将计时清零
			if(reset)
			{
				stopwatch.Reset();  
			}
            //开始计时  
            stopwatch.Start();  
        }  

        //停止"秒表"
        public void Stop()  
        {  
            stopwatch.Stop();
        } 

        //时间计算（返回ms）
        public double ElapsedMilliseconds
        {
            get
            {
                // Ticks divided by ticks per second, times 1000: with a frequency of 10,000,000
                // and 25,000 ticks this gives 2.5 ms; it can be read while running.
                return (double)stopwatch.ElapsedTicks / frequency * 1000;
            }
        }
	}
}
