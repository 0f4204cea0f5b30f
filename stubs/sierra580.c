/*
 * Stand-in for the AirCard 580's native driver library SIERRA580.dll, which needs the card
 * itself. It keeps one card's state in the process and is loaded by Mono as libSIERRA580.so.
 * Settings, from the environment: SIERRA580_LOCKED (1: locked) and SIERRA580_PASSWORD (the lock
 * password, default 0000), read by OpenModem; SIERRA580_NETWORK (operator name) and
 * SIERRA580_RSSI (dBm), SIERRA580_INBOX and SIERRA580_OUTBOX (text files, one message a line),
 * read at each call.
 * Strings in the structs are char* that the caller allocated: a field is replaced by freeing
 * the old one and allocating the new.
 */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

enum { RCODE_OK = 0, RCODE_INVALID_PAR = 4, RCODE_FAILED = 5, RCODE_API_NOT_OPEN = 10 };
enum { AIRCARD_AC580 = 9 };
enum { NETWORK_TYPE_NO_SERVICE = 0, NETWORK_TYPE_CDMA = 1 };

typedef struct {
	int32_t deviceName;
	char *manufacturer, *deviceDescName, *imsiNumber, *driverVersion, *mobileNumber, *firmwareVersion;
	int32_t esnNumber, prlVersion;
} HardwareInfo;

typedef struct {
	char *name;
	int32_t type;
	int32_t rssi;
} NetworkInfo;

typedef struct {
	char *from, *to, *body, *date, *time;
	int32_t priority, encodingType;
	uint32_t id;
} SmsInfo;

static int opened, locked;
static char password[64];

static void replace(char **field, const char *value)
{
	free(*field);
	*field = strdup(value);
}

int OpenModem(void)
{
	const char *lockSetting = getenv("SIERRA580_LOCKED"), *passwordSetting = getenv("SIERRA580_PASSWORD");
	locked = lockSetting && strcmp(lockSetting, "1") == 0;
	snprintf(password, sizeof password, "%s", passwordSetting ? passwordSetting : "0000");
	opened = 1;
	return RCODE_OK;
}

int CloseModem(void)
{
	opened = 0;
	return RCODE_OK;
}

int GetModemStatus(uint32_t *lockStatus)
{
	if (!opened) return RCODE_API_NOT_OPEN;
	*lockStatus = locked;
	return RCODE_OK;
}

int ToggleModemState(const char *givenPassword, uint32_t *response)
{
	if (!opened) return RCODE_API_NOT_OPEN;
	*response = givenPassword && strcmp(givenPassword, password) == 0;
	if (*response) locked = !locked;
	return RCODE_OK;
}

int ChangeLockPassword(const char *oldPassword, const char *newPassword, uint32_t *response)
{
	if (!opened) return RCODE_API_NOT_OPEN;
	*response = oldPassword && newPassword && strcmp(oldPassword, password) == 0;
	if (*response) snprintf(password, sizeof password, "%s", newPassword);
	return RCODE_OK;
}

int GetNetworkInfo(NetworkInfo *info)
{
	const char *name = getenv("SIERRA580_NETWORK"), *rssi = getenv("SIERRA580_RSSI");
	if (!opened) return RCODE_API_NOT_OPEN;
	replace(&info->name, name ? name : "");
	info->type = name && *name ? NETWORK_TYPE_CDMA : NETWORK_TYPE_NO_SERVICE;
	info->rssi = rssi && *rssi ? atoi(rssi) : -137;
	return RCODE_OK;
}

int GetHardwareInfo(HardwareInfo *info)
{
	if (!opened) return RCODE_API_NOT_OPEN;
	info->deviceName = AIRCARD_AC580;
	replace(&info->manufacturer, "Sierra Wireless");
	replace(&info->deviceDescName, "AirCard 580 stand-in");
	replace(&info->imsiNumber, "310004000012345");
	replace(&info->driverVersion, "0.1-stand-in");
	replace(&info->mobileNumber, "5550100");
	replace(&info->firmwareVersion, "p0_0_stand_in");
	info->esnNumber = 0x5A000001;
	info->prlVersion = 10001;
	return RCODE_OK;
}

/* Cuts an inbox line in place into id, from, to, timestamp, encoding and body; 0 when it has
 * fewer fields. */
static int split(char *line, char *fields[6])
{
	line[strcspn(line, "\r\n")] = 0;
	for (int i = 0; i < 5; i++) {
		fields[i] = line;
		line = strchr(line, '\t');
		if (!line) return 0;
		*line++ = 0;
	}
	fields[5] = line;
	return 1;
}

/* With no array, counts the inbox's messages; else fills up to *totalMsgs of them. */
int ReadAllSMS(SmsInfo *messages, uint32_t *totalMsgs)
{
	const char *path = getenv("SIERRA580_INBOX");
	FILE *inbox = path ? fopen(path, "r") : NULL;
	char line[4096], *fields[6];
	uint32_t count = 0;
	if (!opened) {
		if (inbox) fclose(inbox);
		return RCODE_API_NOT_OPEN;
	}
	while (inbox && fgets(line, sizeof line, inbox)) {
		if (!split(line, fields)) continue;
		if (messages) {
			if (count >= *totalMsgs) break;
			SmsInfo *sms = &messages[count];
			char *space = strchr(fields[3], ' ');
			/* The time keeps the space at its front, so date + time gives the timestamp back. */
			replace(&sms->time, space ? space : "");
			if (space) *space = 0;
			replace(&sms->date, fields[3]);
			replace(&sms->from, fields[1]);
			replace(&sms->to, fields[2]);
			replace(&sms->body, fields[5]);
			sms->encodingType = atoi(fields[4]);
			sms->id = strtoul(fields[0], NULL, 10);
		}
		count++;
	}
	if (inbox) fclose(inbox);
	*totalMsgs = count;
	return RCODE_OK;
}

/* Removes the inbox line of message msgID. */
int DeleteSMS(uint32_t msgID)
{
	const char *path = getenv("SIERRA580_INBOX");
	FILE *inbox;
	char *all, *line, *next;
	long size;
	int found = 0;
	if (!opened) return RCODE_API_NOT_OPEN;
	if (!path || !(inbox = fopen(path, "r"))) return RCODE_FAILED;
	fseek(inbox, 0, SEEK_END);
	size = ftell(inbox);
	rewind(inbox);
	all = malloc(size + 1);
	all[fread(all, 1, size, inbox)] = 0;
	fclose(inbox);
	inbox = fopen(path, "w");
	for (line = all; *line; line = next) {
		next = strchr(line, '\n');
		next = next ? next + 1 : line + strlen(line);
		if (!found && line[strspn(line, "0123456789")] == '\t' && strtoul(line, NULL, 10) == msgID) {
			found = 1;
			continue;
		}
		fwrite(line, 1, next - line, inbox);
	}
	fclose(inbox);
	free(all);
	return found ? RCODE_OK : RCODE_INVALID_PAR;
}

/* Appends recipient, encoding and body as a line of the outbox. */
int SendSMS(SmsInfo *sms)
{
	const char *path = getenv("SIERRA580_OUTBOX");
	FILE *outbox;
	if (!opened) return RCODE_API_NOT_OPEN;
	if (!sms->to || !*sms->to) return RCODE_INVALID_PAR;
	if (!path || !(outbox = fopen(path, "a"))) return RCODE_FAILED;
	fprintf(outbox, "%s\t%d\t%s\n", sms->to, (int)sms->encodingType, sms->body ? sms->body : "");
	fclose(outbox);
	return RCODE_OK;
}
