/* Stand-in for the native GARSALIA.Instruments.APIInteropDLL.dll and, built with -DOT2, GARSALIA.Instruments.OT2InteropDLL.dll
   (the API laser tracker SDK interops behind the API Tracker and API OTII Tracker add-ins; Windows DLLs, not in the repo;
   the two differ in their realtime record and a few entry points). A plain tracker: it keeps what the add-in and the operator
   set (address, tracker model and generation, target position, weather) and reports from it. Connect answers
   through the task callback on a worker thread as the SDK does; a sigma measurement averages the target position
   over the requested time after the trigger. standin_* set the device as the operator would (plug in a tracker,
   hold the target somewhere), in millimetres; the SDK reports positions in metres, as the add-ins read them. */
#include <stdint.h>
#include <stdio.h>
#include <string.h>
#include <pthread.h>
#include <time.h>
#include <unistd.h>

typedef struct { float x, y, z; } F_VECTOR3;
typedef struct { float x, y, z, w; } F_VECTOR4;
typedef struct { double x, y, z; } D_VECTOR3;
typedef struct { double x, y, z, w; } D_VECTOR4;
#ifdef OT2
typedef struct {
	unsigned char Warm_Up_Time;
	unsigned char Laser_Path_Error;
	unsigned char Laser_Dist_Error;
	unsigned char External_Switch;
	unsigned char Filtering_Switch;
	unsigned char TrueIFM;
	unsigned char bWeather;
	unsigned char bFrontSight;
	int Operation_Mode;
	uint32_t Time_Stamp;
	float Laser_Intensity;
	float Laser_Distance;
	float Laser_Distance_Filter;
	float Current_Position_AZ;
	float Current_Position_EL;
	float Current_Position_AZ_Filter;
	float Current_Position_EL_Filter;
	float Air_Temperature;
	float Air_Pressure;
	float Air_Humidity;
	float Current_Position_X;
	float Current_Position_Y;
	float Current_Position_Z;
	float Current_Position_X_Filter;
	float Current_Position_Y_Filter;
	float Current_Position_Z_Filter;
	float Target_Velocity;
	float Photo_X;
	float Photo_Y;
	float MatTemp[4];
	float fUncalibratedDistance;
	float Level_X;
	float Level_Y;
	unsigned char LevelX_OverLimit;
	unsigned char LevelY_OverLimit;
	float ADM_Intensity;
	float ADM_Temp1;
	float ADM_Temp2;
	float ADM_Tube_Intensity;
	float ADM_Tube_Temp;
	float ADM_Distance;
	int32_t admstate;
	unsigned char AdmIntensityLow;
	unsigned char AdmNoReading;
	unsigned char AdmHWFail;
	unsigned char AdmReferenceWarning;
	unsigned char TGLevelX_OverLimit;
	unsigned char TGLevelY_OverLimit;
	int16_t Status;
	float TgTilt_X;
	float TgTilt_Y;
	float TgPos_AZ;
	float TgPos_EL;
	float NormalVec_I;
	float NormalVec_J;
	float NormalVec_K;
	float dpitch;
	float dyaw;
	float droll;
	float HzAngle;
	float VtAngle;
	float tgAirTemp;
	D_VECTOR3 Probe_Attitude;
	D_VECTOR4 PhotoReading;
	D_VECTOR3 ProbeTip_Position;
	F_VECTOR3 IP_RTTip;
	F_VECTOR3 ResetPosition;
	int32_t ProbeTS;
	int32_t wCmd;
	int32_t status_ind;
	float fEncRoll;
	float fEncYaw;
	float fCentroidX;
	float fCentroidY;
	int16_t sTriggerIP;
	int16_t sTriggerT3;
	unsigned char bProbeTrigger;
	unsigned char b_ValidTip;
	unsigned char bIsLaserLockonIP;
	uint16_t usCamFrameCounter;
	uint8_t camStatus;
	uint8_t auxStatus;
	uint8_t pwrStatus;
	uint8_t pciStatus;
	uint8_t encStatus;
	unsigned char bOpticalRefSwitchOn;
	float fOpticalRefRealTimeOffset;
	float fOpticalRefRealTimeLength;
	float fOpticalTempSensor1;
	float fOpticalTempSensor2;
	uint32_t ADM_Frequency;
	float fOpticalRefTrendCoef0;
	float fOpticalRefTrendCoef1;
	uint16_t usBatteryStatus;
	uint16_t usSignalStrength;
	uint8_t probeTip;
} REALTIME_INFO;
#else
typedef struct {
	unsigned char Warm_Up_Time;
	unsigned char Laser_Path_Error;
	unsigned char Laser_Dist_Error;
	unsigned char External_Switch;
	unsigned char Filtering_Switch;
	unsigned char TrueIFM;
	unsigned char bWeather;
	unsigned char bFrontSight;
	int Operation_Mode;
	uint32_t Time_Stamp;
	float Laser_Intensity;
	float Laser_Distance;
	float Laser_Distance_Filter;
	float Current_Position_AZ;
	float Current_Position_EL;
	float Current_Position_AZ_Filter;
	float Current_Position_EL_Filter;
	float Air_Temperature;
	float Air_Pressure;
	float Air_Humidity;
	float Body_Temperature;
	uint32_t ADM_Frequency;
	float Current_Position_X;
	float Current_Position_Y;
	float Current_Position_Z;
	float Current_Position_X_Filte;
	float Current_Position_Y_Filte;
	float Current_Position_Z_Filte;
	float Target_Velocity;
	float Photo_X;
	float Photo_Y;
	float MatTemp[3];
	float fUncalibratedDistance;
	float Level_X;
	float Level_Y;
	unsigned char LevelX_OverLimit;
	unsigned char LevelY_OverLimit;
	float ADM_Intensity;
	float ADM_Temp1;
	float ADM_Temp2;
	float ADM_Tube_Intensity;
	float ADM_Tube_Temp;
	float ADM_Distance;
	int32_t admstate;
	unsigned char AdmIntensityLow;
	unsigned char AdmNoReading;
	unsigned char AdmHWFail;
	unsigned char AdmReferenceWarning;
	unsigned char TGLevelX_OverLimit;
	unsigned char TGLevelY_OverLimit;
	int16_t Status;
	float TgTilt_X;
	float TgTilt_Y;
	float TgPos_AZ;
	float TgPos_EL;
	float NormalVec_I;
	float NormalVec_J;
	float NormalVec_K;
	float dpitch;
	float dyaw;
	float droll;
	float HzAngle;
	float VtAngle;
	float tgAirTemp;
	D_VECTOR3 Probe_Attitude;
	D_VECTOR4 PhotoReading;
	D_VECTOR3 ProbeTip_Position;
	F_VECTOR3 IP_RTTip;
	F_VECTOR3 ResetPosition;
	int64_t ProbeTS;
	int32_t wCmd;
	int32_t status_ind;
	float fEncRoll;
	float fEncYaw;
	float fCentroidX;
	float fCentroidY;
	int16_t sTriggerIP;
	int16_t sTriggerT3;
	unsigned char bProbeTrigger;
	unsigned char b_ValidTip;
	unsigned char bIsLaserLockonIP;
	uint16_t usCamFrameCounter;
	uint8_t camStatus;
	uint8_t auxStatus;
	uint8_t pwrStatus;
	uint8_t pciStatus;
	uint8_t encStatus;
	uint8_t probeTip;
} REALTIME_INFO;
#endif

typedef struct { uint32_t dwSize; int32_t iTaskID; unsigned char bSuccess; int32_t iErrorCode; int32_t iResult1, iResult2; F_VECTOR3 fv3; } TASK_RESULT;
typedef void (*task_callback)(void *taskResult, void *user);

enum { TASK_CONNECT = 1, TASK_HOME = 3 };
enum { ERR_NOT_CONNECTED = 0x0101, ERR_NO_TRACKER = 0x0102 };

static pthread_mutex_t mu = PTHREAD_MUTEX_INITIALIZER;
static unsigned char dev_ip[4], ip[4];
static int plugged, connected, tracker_type, model = 320;
static char tracker_name[64];
static double target[3], home[3], weather[3] = { 20, 760, 50 };
static task_callback callback;
static double started, sigma_time, trigger_at = -1;

static double now(void) { struct timespec t; clock_gettime(CLOCK_MONOTONIC, &t); return t.tv_sec + t.tv_nsec / 1e9; }

/* ---- the operator's side ---- */
void standin_set_tracker(unsigned char a, unsigned char b, unsigned char c, unsigned char d, int type, const char *name, int accessoryModel)
{
	pthread_mutex_lock(&mu);
	dev_ip[0] = a; dev_ip[1] = b; dev_ip[2] = c; dev_ip[3] = d;
	tracker_type = type; model = accessoryModel; plugged = 1;
	snprintf(tracker_name, sizeof tracker_name, "%s", name);
	pthread_mutex_unlock(&mu);
}
void standin_set_target(double x, double y, double z) { pthread_mutex_lock(&mu); target[0] = x; target[1] = y; target[2] = z; pthread_mutex_unlock(&mu); }
void standin_set_weather(double t, double p, double h) { pthread_mutex_lock(&mu); weather[0] = t; weather[1] = p; weather[2] = h; pthread_mutex_unlock(&mu); }

/* ---- the SDK ---- */
int PassIP(unsigned char a, unsigned char b, unsigned char c, unsigned char d) { ip[0] = a; ip[1] = b; ip[2] = c; ip[3] = d; return 0; }

static void report(int task, int ok, int err)
{
	TASK_RESULT r; memset(&r, 0, sizeof r);
	r.dwSize = sizeof r; r.iTaskID = task; r.bSuccess = (unsigned char)ok; r.iErrorCode = err;
	if (callback) callback(&r, NULL);
}

static void *connect_task(void *arg) { (void)arg; usleep(50000); report(TASK_CONNECT, 1, 0); return NULL; }

int Connect(task_callback cb)
{
	pthread_t t;
	pthread_mutex_lock(&mu);
	int found = plugged && memcmp(ip, dev_ip, 4) == 0;
	if (found) { connected = 1; callback = cb; started = now(); }
	pthread_mutex_unlock(&mu);
	if (!found)
		return ERR_NO_TRACKER;
	pthread_create(&t, NULL, connect_task, NULL);
	pthread_detach(t);
	return 0;
}

int Disconnect(void) { pthread_mutex_lock(&mu); connected = 0; callback = NULL; pthread_mutex_unlock(&mu); return 0; }

int Home(int x)
{
	(void)x;
	if (!connected) return ERR_NOT_CONNECTED;
	pthread_mutex_lock(&mu); memcpy(target, home, sizeof target); pthread_mutex_unlock(&mu);
	report(TASK_HOME, 1, 0);
	return 0;
}

int GetModel(int *m) { if (!connected) return ERR_NOT_CONNECTED; *m = model; return 0; }

int getModel(int *m) { return GetModel(m); }

int getTrackerType(char *name, int *type)
{
	if (!connected) return ERR_NOT_CONNECTED;
	strcpy(name, tracker_name);
	*type = tracker_type;
	return 0;
}

int GetRTData(REALTIME_INFO *rt)
{
	if (!connected) return ERR_NOT_CONNECTED;
	pthread_mutex_lock(&mu);
	memset(rt, 0, sizeof *rt);
	rt->Operation_Mode = 2; /* tracking */
	rt->Time_Stamp = (uint32_t)((now() - started) * 1000);
	rt->Current_Position_X = (float)(target[0] / 1000);
	rt->Current_Position_Y = (float)(target[1] / 1000);
	rt->Current_Position_Z = (float)(target[2] / 1000);
	rt->Air_Temperature = (float)weather[0];
	rt->Air_Pressure = (float)weather[1];
	rt->Air_Humidity = (float)weather[2];
	rt->bWeather = 1;
	pthread_mutex_unlock(&mu);
	return 0;
}

int startSigmaMeasure(uint64_t avgTimeMs, void **hDone, int sigma, int warning)
{
	(void)hDone; (void)sigma; (void)warning;
	if (!connected) return ERR_NOT_CONNECTED;
	sigma_time = avgTimeMs / 1000.0;
	trigger_at = -1;
	return 0;
}

int TrackerCommandTrigger(void) { if (!connected) return ERR_NOT_CONNECTED; trigger_at = now(); return 0; }

int getSigmaMeasurement(D_VECTOR3 *result, int *done, int *valid, double *average, double *max, double *rms)
{
	if (!connected) return ERR_NOT_CONNECTED;
	*done = trigger_at >= 0 && now() - trigger_at >= sigma_time;
	*valid = *done;
	if (*done)
	{
		pthread_mutex_lock(&mu);
		result->x = target[0] / 1000; result->y = target[1] / 1000; result->z = target[2] / 1000;
		pthread_mutex_unlock(&mu);
		*average = *max = *rms = 0;
		trigger_at = -1;
	}
	return 0;
}

int AbortTask(void) { trigger_at = -1; return 0; }

/* Weather the application sets; with useSensor the tracker keeps reading its own station. */
int setEnvironment(float pressure, float temperature, float humidity, int useSensor, uint32_t rate)
{
	(void)rate;
	if (!connected) return ERR_NOT_CONNECTED;
	if (!useSensor) standin_set_weather(temperature, pressure, humidity);
	return 0;
}

void DisplayAPIErrorMessage(int code) { fprintf(stderr, "API tracker error %d\n", code); }
