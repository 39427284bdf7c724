/*
 * Stand-in for the native USB SDK (the device layer that UsbSdkHelper loads as UsbSdk.dll).
 * Instead of watching USB it plays a sequence of device events: IUSB_start reads the file or
 * pipe named by IUSB_STUB_EVENTS, one event a line as "command device_info-json"
 * (e.g. "11027 {\"down_progress\":40}"), and calls the callback with each, waiting
 * IUSB_STUB_DELAY_MS milliseconds (default 1000) before every event after the first.
 * "sleep <ms>" lines pause, "#" lines are comments. IUSB_start returns when the sequence ends
 * (end of file, or the pipe's writer closes it) or IUSB_stop is called.
 * Built by stubs/usbsdk/Makefile as UsbSdk.dll, the file name MitaTo loads.
 */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <unistd.h>

#define WM_DEVICE_OFFLINE 11042
#define WM_DEVICE_ONLINE 11068

typedef int (*usb_event_callback)(unsigned int command, const char *device_info);

static volatile int stop_requested = 0;
static volatile int phone_online = 0;

static void sleep_ms(long milliseconds)
{
    if (milliseconds > 0)
        usleep((useconds_t)milliseconds * 1000);
}

void IUSB_start(usb_event_callback callback)
{
    const char *source = getenv("IUSB_STUB_EVENTS");
    const char *delay_text = getenv("IUSB_STUB_DELAY_MS");
    long delay = delay_text != NULL ? atol(delay_text) : 1000;
    char line[8192];
    int first_event = 1;
    FILE *events;

    stop_requested = 0;
    events = source != NULL ? fopen(source, "r") : NULL;
    if (events == NULL) {
        fprintf(stderr, "usbsdk stand-in: IUSB_STUB_EVENTS names no readable file or pipe (%s)\n", source ? source : "unset");
        return;
    }
    while (!stop_requested && fgets(line, sizeof line, events) != NULL) {
        char *text = line + strspn(line, " \t");
        char *rest;
        unsigned long command;

        text[strcspn(text, "\r\n")] = '\0';
        if (*text == '\0' || *text == '#')
            continue;
        if (strncmp(text, "sleep", 5) == 0) {
            sleep_ms(atol(text + 5));
            continue;
        }
        command = strtoul(text, &rest, 10);
        if (rest == text) {
            fprintf(stderr, "usbsdk stand-in: skipped line without a command: %s\n", text);
            continue;
        }
        if (!first_event)
            sleep_ms(delay);
        first_event = 0;
        if (command == WM_DEVICE_ONLINE)
            phone_online = 1;
        else if (command == WM_DEVICE_OFFLINE)
            phone_online = 0;
        callback((unsigned int)command, rest + strspn(rest, " \t"));
    }
    fclose(events);
}

int IUSB_stop(void)
{
    stop_requested = 1;
    return 0;
}

/* A USB device counts as a phone when its device_info carries an "sn". */
int IUSB_isPhone(const char *device_info)
{
    return device_info != NULL && strstr(device_info, "\"sn\"") != NULL;
}

/* Whether the played sequence left a phone online. */
int IUSB_hasPhone(void)
{
    return phone_online;
}

void IUSB_SendMessage(const char *message)
{
    fprintf(stderr, "usbsdk stand-in: message not sent anywhere: %s\n", message ? message : "");
}

void IUSB_startAdbServer(void)
{
    fprintf(stderr, "usbsdk stand-in: no adb server to start (the adb stand-in needs none)\n");
}
